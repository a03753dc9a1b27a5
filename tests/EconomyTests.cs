/*
 * Exercises the economy: virtual and real-money purchases, timed grants, trials, coins and the
 * store screens, all against one player's inventory. Each test starts and ends with Forget, which
 * disconnects the inventory and deselects the services, because this state is static and would
 * otherwise carry over. Most tests call StartServices first; those that don't show what the
 * economy does with only an inventory. A real-money buy is declined unless
 * StandardPurchasingModule.TestPaysNextPurchase is set, which BuyPaid and several tests do just
 * before buying.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CardGameSystem;
using CyveTix.Game.Data;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Services;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Economy and inventory, purchases through the store billing stand-in, trials and coins.
    public class EconomyTests : EngineTest
    {
        /// <summary>
        /// One frame at 60 frames a second; Choose waits up to 120 of them, two seconds.
        /// </summary>
        const float Step = 1f / 60f;
        /// <summary>
        /// The inventory owner id used by every Connect here.
        /// </summary>
        const string Player = "player";

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so Forget runs
        /// before and after every test.
        /// </summary>
        public EconomyTests()
        {
            Forget();
        }

        public override void Dispose()
        {
            Forget();
            base.Dispose();
        }

        // Nothing of another test stays: no inventory, no selected service, a store that does not pay.
        static void Forget()
        {
            Inventory.Disconnect();
            // Inventories are kept in a static collection; clearing it makes the next Connect load
            // from the saved file instead of reusing what is in memory.
            Inventory.inventories.Clear();
            PurchaseService.SelectService(null);
            CloudService.SelectService(null);
            // The store declines real-money purchases again until a test sets this.
            StandardPurchasingModule.TestPaysNextPurchase = false;
        }

        // The persistent services object of the first scene; the login controller selects PlayFab as the
        // cloud service and connects the player's inventory.
        static void StartServices()
        {
            new GameObject("Services", typeof(UnityIAPService), typeof(PlayFabService), typeof(ServiceManager));
            CloudService.SelectService(PlayFabService.Name);
            // One frame runs the new components before the inventory connects.
            EngineLoop.Frame(Step);
            Inventory.Connect(Player);
        }

        static void BuyPaid(string itemId)
        {
            // Set right before each paid purchase, so this buy goes through.
            StandardPurchasingModule.TestPaysNextPurchase = true;
            EconomyService.PurchaseItem(itemId, "RM");
        }

        static string[] Labels()
        {
            // The texts of the open choice box's buttons in hierarchy order; buttons without a
            // text are left out.
            return Object.FindObjectOfType<ChooseBox>().GetComponentsInChildren<Button>()
                .Select(b => b.GetComponentInChildren<TMP_Text>()).Where(t => t != null).Select(t => t.text).ToArray();
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static PurchaseDropList DropList(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<Image>();
            var drop = go.AddComponent<PurchaseDropList>();
            drop.Label = Child(go, "Label").AddComponent<TextMeshProUGUI>();
            // Clicking the list's button opens its choices, which Labels then reads.
            go.AddComponent<Button>().onClick.AddListener(drop.Open);
            return drop;
        }

        // The store screen as scene "PurchasePanel" holds it.
        static PurchasePanel StoreScreen()
        {
            var root = new GameObject("PurchasePanel", typeof(RectTransform));
            // Built inactive and activated only after every field is set, so the panel wakes with
            // all its references.
            root.SetActive(false);
            PurchasePanel panel = root.AddComponent<PurchasePanel>();
            panel.BasePanel = Resources.Load<PurchasePanelItem>("UI/PurchasePanelItem");
            panel.ItemPanel = Child(root, "Items").transform;
            ((RectTransform)panel.ItemPanel).anchoredPosition = new Vector2(0f, -300f);
            // Index 0 chooses the group and index 1 the currency; the currency menu is the second
            // list.
            panel.DropMenus = new[] { DropList(root, "Groups"), DropList(root, "Currencies") };
            panel.CurrencySelectionMenu = panel.DropMenus[1].gameObject;
            panel.RestoreButton = Child(root, "Restore").transform;
            panel.CurrencyValue = Child(root, "Value").AddComponent<TextMeshProUGUI>();
            panel.CurrencyIcon = Child(root, "Icon").AddComponent<Image>();
            root.SetActive(true);
            return panel;
        }

        static string[] Rows(PurchasePanel panel)
        {
            // One frame lets the panel rebuild its rows before their titles are read.
            EngineLoop.Frame(Step);
            return panel.ItemPanel.GetComponentsInChildren<PurchasePanelItem>().Select(r => r.title.text).ToArray();
        }

        static void Choose(string label)
        {
            EngineLoop.Frame(Step);
            ChooseBox box = Object.FindObjectOfType<ChooseBox>();
            // The first button whose text equals the label; First throws if none matches.
            Button button = box.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TMP_Text>()?.text == label);
            PointerInput.Click((Vector2)button.transform.position + new Vector2(0f, 10f));
            // Waits up to 120 frames for the box to be destroyed; Unity's == null is true for a
            // destroyed object, so both the loop and the assert test for that.
            for (int i = 0; i < 120 && box != null; i++)
            {
                EngineLoop.Frame(Step);
            }
            Assert.True(box == null);
        }

        [Fact]
        public void VirtualCurrency_BuysADayOfATheme_AndTheInventoryIsSavedAndLoadedBack()
        {
            ServiceError error = null;
            Inventory.Connect(Player);
            // No service is selected yet, so the purchase fails with ServiceNotAvailable even
            // though an inventory is connected.
            EconomyService.PurchaseItem("BTheme3", "VC", null, e => error = e);
            Assert.Equal(ServiceErrorCode.ServiceNotAvailable, error.ErrorCode);

            StartServices();
            EconomyService.PurchaseItem("BTheme3", "VC", null, e => error = e);
            // With services but no currency, the buy fails on funds.
            Assert.Equal(ServiceErrorCode.InsufficientFunds, error.ErrorCode);
            Assert.False(EconomyService.IsItemOwned("BTheme3"));

            // A rewarded ad's reward pays for it.
            EconomyService.AddCurrency("VC", 1);
            PurchaseResult result = null;
            // One currency unit pays for it, leaving 0.
            EconomyService.PurchaseItem("BTheme3", "VC", r => result = r, e => error = e);
            Assert.Equal("BTheme3", result.PurchaseData.Single().ItemId);
            Assert.True(EconomyService.IsItemOwned("BTheme3"));
            Assert.Equal(0, EconomyService.GetCurrency("VC"));

            // Dropping the inventory from memory shows the item as not owned; the single
            // inv_*.json file in dataPath is what Connect loads it back from.
            Inventory.Disconnect();
            Inventory.inventories.Clear();
            Assert.False(EconomyService.IsItemOwned("BTheme3"));
            Assert.Single(Directory.GetFiles(dataPath, "inv_*.json"));
            Inventory.Connect(Player);
            Assert.True(EconomyService.IsItemOwned("BTheme3"));
            Assert.False(EconomyService.IsItemOwned("BTheme4"));
            Assert.Equal(0, EconomyService.GetCurrency("VC"));
        }

        [Fact]
        public void RealMoney_TheStoreDeclines_AndOnlyAPurchaseTheTestPaysIsOwned()
        {
            StartServices();
            PurchaseResult result = null;
            ServiceError error = null;
            // Without the test flag the store declines: no result, a PaymentDeclined error, and
            // nothing owned.
            EconomyService.PurchaseItem("AdRemover", "RM", r => result = r, e => error = e);
            Assert.Null(result);
            Assert.Equal(ServiceErrorCode.PaymentDeclined, error.ErrorCode);
            Assert.False(EconomyService.IsItemOwned("AdRemover"));

            StandardPurchasingModule.TestPaysNextPurchase = true;
            EconomyService.PurchaseItem("AdRemover", "RM", r => result = r, e => error = e);
            Assert.Equal("AdRemover", result.PurchaseData.Single().ItemId);
            Assert.True(EconomyService.IsItemOwned("AdRemover"));
            // Buying one item does not grant another.
            Assert.False(EconomyService.IsItemOwned("Premium"));
        }

        [Fact]
        public void TimedGrant_IsRevokedOnceItsTimeIsOver()
        {
            // Only an inventory is connected; the grant needs no services.
            Inventory.Connect(Player);
            EconomyService.AddCurrency("VC", 1);
            CatalogItem revoked = null;
            ItemRevoked onRevoked = item => revoked = item;
            // ItemRevoked is an event on the type, so the handler is removed in finally to keep it
            // from firing in later tests.
            EconomyService.ItemRevoked += onRevoked;
            try
            {
                EconomyService.GrantItem("FTheme3", "VC", TimeSpan.FromMilliseconds(500));
                // Right after the grant, UpdateState leaves the item owned and raises nothing.
                Inventory.UpdateState();
                Assert.True(EconomyService.IsItemOwned("FTheme3"));
                Assert.Null(revoked);

                // 600 ms is past the 500 ms grant, so the next UpdateState revokes the item and
                // raises ItemRevoked.
                Thread.Sleep(600);
                Inventory.UpdateState();
                Assert.Equal("FTheme3", revoked.ItemId);
                Assert.False(EconomyService.IsItemOwned("FTheme3"));
            }
            finally
            {
                EconomyService.ItemRevoked -= onRevoked;
            }
        }

        [Fact]
        public void Trial_IsUsedUpThenRefused_UntilPremiumIsBought()
        {
            StartServices();
            GameData game = GameSystem.GetGameWithName("Fifteens");
            int answer = -1;
            Assert.True(GameTrial.CanPlay(game));
            // The callback form shows a choice box; with the trial unused it has four buttons, and
            // Play trial answers 0.
            GameTrial.CanPlay(game, a => answer = a);
            Assert.Equal(new[] { ScriptLocalization.PLAY_TRIAL, ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL }, Labels());
            Choose(ScriptLocalization.PLAY_TRIAL);
            Assert.Equal(0, answer);
            GameTrial.AddTrial(game);

            // After one AddTrial the game can no longer be played, and the trial button is gone.
            Assert.False(GameTrial.CanPlay(game));
            GameTrial.CanPlay(game, a => answer = a);
            Assert.Equal(new[] { ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL }, Labels());
            // Purchase answers 1.
            Choose(ScriptLocalization.PURCHASE);
            Assert.Equal(1, answer);

            BuyPaid("Premium");
            // Premium makes the game playable, and the callback answers 0 without any box.
            Assert.True(GameTrial.CanPlay(game));
            GameTrial.CanPlay(game, a => answer = a);
            Assert.Equal(0, answer);
        }

        [Fact]
        public void Coins_AreAddedAndSpent()
        {
            StartServices();
            MoneyManager money = MoneyManager.Instance;
            // The balance an older version kept is added once.
            PlayerPrefs.SetString("Ain1Money", "50");
            money.GrantAccountMoney();
            money.GrantAccountMoney();
            Assert.Equal(50, money.Money);

            // Money is backed by the CO currency: 50 - 20 leaves 30.
            money.Money -= 20;
            Assert.Equal(30, EconomyService.GetCurrency("CO"));

            // Coins100 adds 100 coins and is used up, not kept as an owned item.
            BuyPaid("Coins100");
            Assert.Equal(130, money.Money);
            Assert.False(EconomyService.IsItemOwned("Coins100"));
        }

        [Fact]
        public void StoreScreen_ListsTheChosenGroup_BuysFromIt_AndIsNoLongerOpenOnceLeft()
        {
            StartServices();
            // Show loads the PurchasePanel scene within 3 s; StoreScreen then builds the panel as
            // that scene holds it.
            PurchasePanel.Show(new[] { "RM" }, new[] { "Games", "Items", "Coins" });
            EngineLoop.Run(3f, Step);
            Assert.Equal("PurchasePanel", SceneManager.GetActiveScene().name);
            PurchasePanel panel = StoreScreen();
            Assert.True(PurchasePanel.IsOpen);
            // The first group, Games, lists its three items.
            Assert.Equal(new[] { "Fifteens", "Clock", "SpeedTest" }, Rows(panel));

            // Opening the group list shows the three groups in a choice box; choosing Coins lists
            // its one item.
            PointerInput.Click(panel.DropMenus[0].gameObject);
            Assert.Equal(new[] { "Games", "Items", "Coins" }, Labels());
            Choose("Coins");
            Assert.Equal(new[] { "Coins100" }, Rows(panel));

            StandardPurchasingModule.TestPaysNextPurchase = true;
            PointerInput.Click(panel.ItemPanel.GetComponentInChildren<PurchasePanelItem>().buyButton.gameObject);
            Assert.Equal(100, EconomyService.GetCurrency("CO"));

            // Loading another scene closes the store.
            SceneManager.LoadScene("mainScene2");
            EngineLoop.Frame(Step);
            Assert.False(PurchasePanel.IsOpen);
        }

        [Fact]
        public void PurchaseDialog_OffersTheGroupsItems_AndAnswersWhenClosed()
        {
            StartServices();
            int answer = 0;
            // The callback receives the answer when the dialog closes.
            PurchaseDialog.Show(new[] { "RM" }, new[] { "Coins" }, a => answer = a);
            PurchaseDialog dialog = Object.FindObjectOfType<PurchaseDialog>();
            Assert.Equal(new[] { "Coins100" }, dialog.GetComponentsInChildren<PurchasePanelItem>().Select(r => r.title.text));
            StandardPurchasingModule.TestPaysNextPurchase = true;
            PointerInput.Click(dialog.GetComponentInChildren<PurchasePanelItem>().buyButton.gameObject);
            Assert.Equal(100, EconomyService.GetCurrency("CO"));

            // The Close button destroys the dialog within a second and answers -1.
            PointerInput.Click(dialog.transform.Find("Close").gameObject);
            EngineLoop.Run(1f, Step);
            Assert.True(dialog == null);
            Assert.Equal(-1, answer);
        }
    }
}
