/*
 * Shows one card-back theme as a panel of four card sprites loaded from an asset bundle, and lets
 * the player pick one of them or, if the theme's catalog item is not owned, buy it, take the
 * premium offer, or unlock it through a rewarded ad. SetupWithTheme must run first: it records the
 * theme, starts the bundle load and fills the slots once loading finishes. A selection is stored
 * in ThemeManager.CardBackTheme as themeId * 4 + slot index, and SetSelectionMarks reads that
 * value back to light the matching mark and crown. The panel stays at zero scale until the sprites
 * arrive, then widens horizontally in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Analytics;

using TMPro;

using I2.Loc;

using EldeTo;
using EldeTo.Economy;

using CyveTix.Game;
using CyveTix.Game.Tween;
using CyveTix.Game.Popup;
using CyveTix.Game.Asset;

using AdMediator;

namespace CardGameSystem
{
    public class ThemeBItemPanel : MonoBehaviour, ISnapScrollRectContent
    {
        /// <summary>
        /// Found in Awake in hierarchy order; the code indexes the first four, so the panel needs
        /// at least four slots, matching Card_0 to Card_3.
        /// </summary>
        private ThemeBItemSlot[] slots;

        public TextMeshProUGUI numText;
		public TextMeshProUGUI nameText;

        public GameObject content;
        public Image[] selectionMarks;
        public Image[] crownMarks;

        public Sprite[] lockSprites;
        public Image lockImage;

        /// <summary>
        /// Slot index from the latest ThemeSelected call; the VC and rewarded-ad paths read it when
        /// their result arrives, after the dialog has closed.
        /// </summary>
        private int selectedSlot;

        /// <summary>
        /// Remaining share of the open animation: 1 means collapsed, 0 means full width.
        /// </summary>
        private float time;
        /// <summary>
        /// Delay in seconds before the open animation may start, counted down every frame.
        /// </summary>
        private float waitTime;

        /// <summary>
        /// Set when the sprite bundle finishes loading; gates the open animation.
        /// </summary>
        private bool done;

        private string itemId;

        private List<Sprite> sprites;

        /// <summary>
        /// Stays -1 until SetupWithTheme finds the catalog item.
        /// </summary>
        private int themeId = -1;

        /// <summary>
        /// Lets the ad event handlers be added once and removed only if they were added.
        /// </summary>
        private bool eventsUsed = false;

        private void Awake()
        {
            slots = GetComponentsInChildren<ThemeBItemSlot>();

            // Static event, so it is unsubscribed in OnDestroy to keep a destroyed panel from
            // being called.
            Theme.ThemeManager.BackThemeChanged += ThemeManager_BackThemeChanged;

            this.time = 1f;
			this.waitTime = 0.1f;

            // Hidden until the sprites load; Update then grows only the x scale toward 1.
            transform.localScale = Vector3.zero;
        }

        public void UpdateLockState()
        {
            var itemId = Theme.ThemeManager.Instance.GetCardBThemeItemId(themeId);

            // Sprite 0 shows the owned state, sprite 1 the locked state.
            int index = EconomyService.IsItemOwned(itemId) ? 0 : 1;
            lockImage.sprite = lockSprites[index];
        }

        private void Update()
        {
			this.waitTime -= Time.deltaTime;
            if (this.waitTime < 0f && done)
            {
                // Clamping the step to 0.05 s keeps the factor 1 - 4m at 0.8 or above, so a long
                // frame cannot push time below zero.
                float m = Mathf.Clamp(Time.deltaTime, 0f, 0.05f);
                // Each frame time shrinks by the factor 1 - 4m; at 50 fps (m = 0.02) time goes 1,
                // 0.92, 0.846, so the x scale goes 0, 0.08, 0.154 and eases toward 1.
                this.time = Mathf.Clamp01(this.time - m * 4f * this.time);

                var scale = new Vector3(1f - time, 1f, 1f);
                transform.localScale = scale;
            }
        }

        private void OnDestroy()
        {
            // Releases the bundle created in SetupWithTheme, then drops the ad and theme event
            // subscriptions.
            AssetBundleManager.Instance.RemoveBundle(itemId);

            RemoveEvents();

            Theme.ThemeManager.BackThemeChanged -= ThemeManager_BackThemeChanged;
        }

        private void ThemeManager_BackThemeChanged()
        {
            SetSelectionMarks();
        }

        public void Init()
        {
            // Restarting from 1 makes Update collapse the panel and replay the open animation.
            this.time = 1f;

            UpdateLockState();
        }

        public void SetupWithTheme(int themeId)
        {
            itemId = Theme.ThemeManager.Instance.GetCardBThemeItemId(themeId);

            // The bundle is keyed by the item id, which OnDestroy uses to remove it.
            AssetBundleManager.Instance.CreateBundle(itemId, "cardbacks", "theme" + themeId);
			// Loading is asynchronous; the slots keep their previous sprites until this callback
			// runs.
			AssetBundleManager.Instance.LoadObjects(itemId, typeof(Sprite), true).Then(() =>
			{
                done = true;

                sprites = new List<Sprite>();

                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Card_0"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Card_1"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Card_2"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Card_3"));

                slots[0].Theme = sprites[0];
                slots[1].Theme = sprites[1];
                slots[2].Theme = sprites[2];
                slots[3].Theme = sprites[3];

                // Reports one finished load to the selection panel's pending task count.
                ThemeSelectionPanel.Instance.Tasks--;
            });

            var catalogItem = EconomyService.GetCatalogItem(itemId);
            if (catalogItem != null)
            {
                nameText.text = catalogItem.GetTitle();

                numText.text = themeId.ToString();

                // themeId is stored only when the catalog item exists; otherwise it keeps its
                // previous value and lock and selection state are not refreshed.
                this.themeId = themeId;

                UpdateLockState();

                SetSelectionMarks();
            }
            else
            {
                Debug.LogError("SetupWithTheme failed with themeId: " + themeId + " itemId: " + itemId);
            }
        }

        /// <summary>
        /// Lights the mark and crown of the slot whose encoded value equals CardBackTheme: themeId
        /// 3 covers 12 to 15, so CardBackTheme 14 lights index 2. Also refreshes the lock sprite
        /// and sets each crown's move to 1.
        /// </summary>
        void SetSelectionMarks()
        {
            UpdateLockState();

            selectionMarks[0].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4);
            selectionMarks[1].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 1);
            selectionMarks[2].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 2);
            selectionMarks[3].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 3);

            crownMarks[0].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4);
            crownMarks[1].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 1);
            crownMarks[2].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 2);
            crownMarks[3].enabled = (Theme.ThemeManager.Instance.CardBackTheme == themeId * 4 + 3);

            crownMarks[0].GetComponent<CrownSize>().move = 1.0f;
            crownMarks[1].GetComponent<CrownSize>().move = 1.0f;
            crownMarks[2].GetComponent<CrownSize>().move = 1.0f;
            crownMarks[3].GetComponent<CrownSize>().move = 1.0f;
        }

        /// <summary>
        /// Maps each key through ScriptLocalization in order, so indices still match the input
        /// array.
        /// </summary>
        public string[] LocalizeStrings(string[] values)
        {
            var locValues = new List<string>();
            for (var i = 0; i < values.Length; i++)
            {
                locValues.Add(ScriptLocalization.Get(values[i]));
            }

            return locValues.ToArray();
        }

        /// <summary>
        /// Owned themes are applied at once; otherwise a purchase dialog is built whose labels are
        /// localized for display, while its callback compares the chosen index against the
        /// untranslated list.
        /// </summary>
        public void ThemeSelected(int slotIndex)
        {
            var itemId = Theme.ThemeManager.Instance.GetCardBThemeItemId(themeId);

            selectedSlot = slotIndex;

            if (EconomyService.IsItemOwned(itemId))
            {
                SoundPlayer.PlaySound("menu", 1f);

                Theme.ThemeManager.Instance.CardBackTheme = themeId * 4 + slotIndex;
                SetSelectionMarks();
            }
            else
            {
                SoundPlayer.PlaySound(GameSound.ButtonClick, 1f);

                var catalogItem = EconomyService.GetCatalogItem(itemId);

                // Blocks a second purchase of the same item while one is still running.
                if (EconomyService.PurchaseItemIsBusy(catalogItem.ItemId))
                {
                    ChooseMessageBox.Show("Purchase Error", "Purchase process is unfished. Please, wait a moment...", new string[] { "OK" }, null);
                    return;
                }

                var title = catalogItem.GetTitle();
                var message = catalogItem.GetDescription();
                // Price in the RM currency; for child items it is replaced below with the parent
                // item's title.
                var price = catalogItem.GetPrice("RM");

                var buttons = new List<string>();

                // Child items are not sold alone, so only the premium offer is listed and the
                // dialog has one or two buttons instead of two or three.
                if (catalogItem.PurchaseType == PurchaseType.Child)
                {
                    var parentCatalogItem = EconomyService.GetCatalogItem(catalogItem.Parent);
                    if (parentCatalogItem != null)
                    {
                        price = parentCatalogItem.GetTitle();
                    }

                    buttons.Add("BECOME PREMIUM USER");
                }
                else
                {
                    buttons.Add("BUY");
                    buttons.Add("BECOME PREMIUM USER");
                }

                // The free option needs the item to accept VC and a loaded main_reward ad.
                if (catalogItem.CanBePurchasedWithCurrency("VC") && Mediator.IsLoaded("main_reward"))
                {
                    buttons.Add("USE TODAY FOR FREE");
                }

                // Copies the current slot sprites so the dialog can preview the theme.
                var sprites = new Sprite[4];

                sprites[0] = slots[0].Theme;
                sprites[1] = slots[1].Theme;
                sprites[2] = slots[2].Theme;
                sprites[3] = slots[3].Theme;

                ThemePurchaseDialog.Show(slotIndex, sprites, title, message, price, LocalizeStrings(buttons.ToArray()),

                index =>
                {
                    // An index outside the button list does nothing.
                    if (index >= 0 && index < buttons.Count)
                    {
                        if (buttons[index] == "BUY")
                        {
                            Analytics.CustomEvent("Back Theme", new Dictionary<string, object> { { "Buy", catalogItem.ItemId } });

                            EconomyService.PurchaseItem(catalogItem.ItemId, "RM", (result) =>
                            {
                                Theme.ThemeManager.Instance.CardBackTheme = themeId * 4 + slotIndex;
                                // Marks are refreshed only while a selection panel instance
                                // exists.
                                if (ThemeSelectionPanel.Instance != null)
                                {
                                    SetSelectionMarks();
                                }
                            },
                            (error) =>
                            {
                            });
                        }
                        else if (buttons[index] == "BECOME PREMIUM USER")
                        {
                            Analytics.CustomEvent("Back Theme", new Dictionary<string, object> { { "Premium", catalogItem.ItemId } });

                            GameSettings.PremiumUser(null);
                        }
                        else if (buttons[index] == "USE TODAY FOR FREE")
                        {
                            Analytics.CustomEvent("Back Theme", new Dictionary<string, object> { { "Rewarded", catalogItem.ItemId } });

                            // Tries VC first; if that purchase fails, the ad handlers are attached
                            // and the rewarded ad is shown, and Mediator_OnAdRewarded then applies
                            // the theme.
                            EconomyService.PurchaseItem(catalogItem.ItemId, "VC", (result) =>
                            {
                                Theme.ThemeManager.Instance.CardBackTheme = themeId * 4 + selectedSlot;
                                if (ThemeSelectionPanel.Instance != null)
                                {
                                    SetSelectionMarks();
                                }
                            },
                            (error) =>
                            {
                                AddEvents();

                                Mediator.Show("main_reward", catalogItem.ItemId);
                            });
                        }
                    }
                });
            }
        }

        void AddEvents()
        {
            if (!eventsUsed)
            {
                eventsUsed = true;

                Mediator.OnAdClosed += Mediator_OnAdClosed;
                Mediator.OnAdRewarded += Mediator_OnAdRewarded;
            }
        }

        void RemoveEvents()
        {
            if (eventsUsed)
            {
                eventsUsed = false;

                Mediator.OnAdRewarded -= Mediator_OnAdRewarded;
                Mediator.OnAdClosed -= Mediator_OnAdClosed;
            }
        }

        /// <summary>
        /// Applies the slot chosen before the ad; the handler does not look at adId, viewId or
        /// reward.
        /// </summary>
        private void Mediator_OnAdRewarded(string adId, string viewId, MediatorReward reward)
        {
            Theme.ThemeManager.Instance.CardBackTheme = themeId * 4 + selectedSlot;
            SetSelectionMarks();
        }

        /// <summary>
        /// Closing the ad ends the subscription, so later rewards are ignored until AddEvents runs
        /// again.
        /// </summary>
        private void Mediator_OnAdClosed(string adId, string viewId)
        {
            RemoveEvents();
        }

        public void SetVisible(bool visible)
        {
            // No-op when content is not assigned.
            if (content != null)
            {
                content.SetActive(visible);
            }
        }
    }
}
