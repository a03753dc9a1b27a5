/*
 * Shows one card-front theme in a scrolling list: its preview sprites, title, number, lock state
 * and selection marks. Tapping it selects the theme if it is owned, or otherwise opens the
 * purchase flow. SetupWithTheme starts loading the theme's asset bundle. When the load finishes,
 * the callback sets done, hands four sprites to the child slot and decrements
 * ThemeSelectionPanel's Tasks counter. Update waits half a second and until done is set, then
 * widens the panel from zero. The FrontThemeChanged subscription keeps the marks current, and
 * OnDestroy releases both the bundle and the handler.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using CardGameSystem.Theme;
using System.Collections.Generic;
using EldeTo;
using CyveTix.Game.Asset;
using EldeTo.Economy;
using I2.Loc;

namespace CardGameSystem
{
    public class ThemeFItemPanel : MonoBehaviour, ISnapScrollRectContent
    {

        /// <summary>
        /// Found in Awake; receives the four preview sprites by index.
        /// </summary>
        private ThemeFItemSlot slots;

        [SerializeField]
        public GameObject content;
        [SerializeField]
        public TextMeshProUGUI nameText;
        [SerializeField]
        public TextMeshProUGUI numText;

        [SerializeField]
        public Image selectionMark;
        [SerializeField]
        public Image selectionCrown;

        [Space, SerializeField]
        public Sprite[] lockSprites;
        [SerializeField]
        public Image lockImage;

        /// <summary>
        /// Stays -1 until SetupWithTheme stores the real theme number.
        /// </summary>
        private int themeId = -1;
        /// <summary>
        /// Share of the grow animation still to go: 1 means zero width, 0 means full width.
        /// </summary>
        private float time;
        /// <summary>
        /// Seconds left before the grow starts, counted down every frame from Awake on.
        /// </summary>
        private float waitTime;
        /// <summary>
        /// Set only by the load callback, so the panel stays collapsed until its sprites exist.
        /// </summary>
        private bool done;
        /// <summary>
        /// Bundle key; OnDestroy uses it to remove the bundle.
        /// </summary>
        private string itemId;

        /// <summary>
        /// Null until the load finishes. The purchase dialog also uses it as preview images.
        /// </summary>
        private List<Sprite> sprites;

        private void Awake()
        {
            slots = GetComponentInChildren<ThemeFItemSlot>();
            ThemeManager.FrontThemeChanged += ThemeManager_FrontThemeChanged;
            time = 1.0f;
            waitTime = 0.5f;
            // Starts collapsed; Update expands the x scale once loading is done.
            transform.localScale = Vector3.zero;
        }

        public void UpdateLockState()
        {
            string itemId = ThemeManager.Instance.GetCardFThemeItemId(themeId);
            bool owns = EconomyService.IsItemOwned(itemId);
            // Index 0 is the owned sprite and 1 the locked one, so lockSprites needs at least two
            // entries.
            int lockIndex = owns ? 0 : 1;
            lockImage.sprite = lockSprites[lockIndex];
        }

        // Update is called once per frame
        void Update()
        {
            waitTime -= Time.deltaTime;
            if (waitTime < 0.0f && done) {
                // Each frame shrinks time by a share proportional to itself, with deltaTime capped
                // at 0.05 s. At 0.05 s the factor is 0.2, so time goes 1, 0.8, 0.64 and the width
                // 0, 0.2, 0.36, closing in on full width geometrically.
                time = Mathf.Clamp01(time - (Mathf.Clamp(Time.deltaTime, 0.0f, 1 / 20.0f) * 4.0f * time));
                Vector3 scale = new Vector3(1.0f - time, 1.0f, 1.0f);
                transform.localScale = scale;
            }
        }

        void OnDestroy()
        {
            AssetBundleManager.Instance.RemoveBundle(itemId);
            ThemeManager.FrontThemeChanged -= ThemeManager_FrontThemeChanged;
        }

        private void ThemeManager_FrontThemeChanged()
        {
            SetSelectionMarks();
        }

        /// <summary>
        /// Refreshes the lock, then shows the mark and crown only on the panel whose theme is the
        /// current front theme.
        /// </summary>
        void SetSelectionMarks()
        {
            UpdateLockState();
            selectionMark.enabled = themeId == ThemeManager.Instance.CardThemeFront;
            selectionCrown.enabled = themeId == ThemeManager.Instance.CardThemeFront;

            // selectionCrown must carry a CrownSize component, or this lookup yields null.
            selectionCrown.GetComponent<CrownSize>().move = 1.0f;
        }

        public void Init()
        {
            // Collapses the animation again. waitTime is not reset, so the half-second delay
            // applies only after Awake.
            time = 1.0f;

            UpdateLockState();
        }

        public void SetVisible(bool visible)
        {
            if (content != null)
                content.SetActive(visible);
        }

        /// <summary>
        /// itemId is derived from the parameter before the field is assigned. The field must be set
        /// before the final UpdateLockState, which reads it.
        /// </summary>
        public void SetupWithTheme(int themeId)
        {
            // setup panel here..
            itemId = ThemeManager.Instance.GetCardFThemeItemId(themeId);


            // The bundle is registered under the item id and later looked up with the same key.
            AssetBundleManager.Instance.CreateBundle(itemId, "cardfront_b", "theme" + themeId);

            AssetBundleManager.Instance.LoadObjects(itemId, typeof(Sprite), true).Then(() =>
            {
                done = true;

                sprites = new List<Sprite>();
                // Order matters: the child slot assigns these to its images by position.
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Heart_11"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Heart_12"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Heart_13"));
                sprites.Add(AssetBundleManager.Instance.Get<Sprite>(itemId, "Heart_1"));
                slots.Setup(sprites.ToArray());

                // Pairs with PanelCreatorList setting Tasks to the panel count.
                ThemeSelectionPanel.Instance.Tasks--;
            });

            CatalogItem item = EconomyService.GetCatalogItem(itemId);


            // A theme missing from the catalog gets an empty name instead of failing.
            nameText.text = item != null ? item.GetTitle() : string.Empty;
            numText.text = themeId.ToString();
            this.themeId = themeId;

            selectionMark.enabled = themeId == ThemeManager.Instance.CardThemeFront;
            selectionCrown.enabled = themeId == ThemeManager.Instance.CardThemeFront;

            UpdateLockState();
        }

        /// <summary>
        /// Translates each key through I2 ScriptLocalization, keeping order and length. Dialog
        /// indices therefore still match the untranslated list.
        /// </summary>
        public string[] LocalizeStrings(string[] values)
        {
            List<string> items = new List<string>();
            for (int i = 0; i < values.Length; i++)
                items.Add(ScriptLocalization.Get(values[i]));
            return items.ToArray();
        }

        /// <summary>
        /// Owned themes become the front theme at once. Otherwise a purchase dialog is offered,
        /// unless a purchase is already running or the item is not in the catalog.
        /// </summary>
        public void ThemeSelected(int slotIndex)
        {
            string itemId = ThemeManager.Instance.GetCardFThemeItemId(themeId);

            if (EconomyService.IsItemOwned(itemId))
            {
                SoundPlayer.PlaySound("menu");

                ThemeManager.Instance.CardThemeFront = themeId;
            }
            else
            {
                SoundPlayer.PlaySound(0);

                CatalogItem item = EconomyService.GetCatalogItem(itemId);

                if (item != null)
                {
                    // Only one purchase at a time; a busy purchase shows a wait message instead of
                    // the dialog.
                    if (EconomyService.PurchaseItemIsBusy(item.ItemId))
                    {
                        ChooseMessageBox.Show("Purchase Error", "Purchase process is unfished. Please, wait a moment...", new string[] { "OK" }, null);
                    }
                    else
                    {

                        Sprite[] images = sprites.ToArray();
                        string themeTitle = item.GetTitle();
                        string themeDescr = item.GetDescription();
                        string themePrice = item.GetPrice("RM");

                        List<string> buttons = new List<string>();

                        // Child items show the parent's title in the price line and offer only the
                        // premium option. For other items the list is BUY, BECOME PREMIUM USER,
                        // with USE TODAY FOR FREE appended as index 2 when allowed.
                        if (item.PurchaseType == PurchaseType.Child)
                        {
                            // set parent..
                            CatalogItem parentItem = EconomyService.GetCatalogItem(item.Parent);
                            if (parentItem != null)
                                themePrice = parentItem.GetTitle();

                            buttons.Add("BECOME PREMIUM USER");
                        }
                        else
                        {
                            buttons.Add("BUY");
                            buttons.Add("BECOME PREMIUM USER");
                        }

                        // The free option needs both a VC price and a loaded "main_reward" ad.
                        if (item.CanBePurchasedWithCurrency("VC"))
                        {
                            if (AdMediator.Mediator.IsLoaded("main_reward"))
                            {
                                buttons.Add("USE TODAY FOR FREE");
                            }
                        }

                        // The dialog reports the pressed position, or -1 when closed. Matching
                        // against the untranslated labels lets the shown text be localized.
                        ThemePurchaseDialog.Show(slotIndex, images, themeTitle, themeDescr, themePrice, LocalizeStrings(buttons.ToArray()), (index) =>
                        {
                            // Rejects -1 and any position past the list.
                            if (index >= 0 && index < buttons.Count)
                            {
                                if (buttons[index] == "BUY")
                                {
                                    // The player chose "Yes"

                                    // let him buy..
                                    EconomyService.PurchaseItem(item.ItemId, "RM", (result) =>
                                    {
                                        // A successful real-money purchase selects the theme right
                                        // away.
                                        ThemeManager.Instance.CardThemeFront = themeId;
                                        // Marks are refreshed only while the selection screen
                                        // still exists.
                                        if (ThemeSelectionPanel.Instance != null)
                                        {
                                            SetSelectionMarks();
                                        }
                                    },
                                    (error) =>
                                    {
                                });
                                }

                                if (buttons[index] == "BECOME PREMIUM USER")
                                {
                                    GameSettings.PremiumUser(null);
                                }

                                if (buttons[index] == "USE TODAY FOR FREE")
                                {
                                    // Tries to pay in VC first; if that fails, the error path
                                    // shows the rewarded ad.
                                    EconomyService.PurchaseItem(item.ItemId, "VC", (result) =>
                                    {
                                        ThemeManager.Instance.CardThemeFront = themeId;
                                        if (ThemeSelectionPanel.Instance != null)
                                        {
                                            SetSelectionMarks();
                                        }
                                    },
                            (error) =>
                            {
                                // Both handlers are attached before Show. The reward handler
                                // selects the theme, and the close handler detaches both, so
                                // repeated attempts do not stack them.
                                AdMediator.Mediator.OnAdClosed += Mediator_OnAdClosed;
                                AdMediator.Mediator.OnAdRewarded += Mediator_OnAdRewarded;
                                AdMediator.Mediator.Show("main_reward", item.ItemId);
                            });
                                }
                            }
                        });
                    }

                }
                else
                {
                    // Reached when the id maps to no catalog item.
                    MessageDialog.Show(null, "Purchase Error", "Item not found in catalog!", new string[] { "OK" }, null);
                }
            }
        }

        /// <summary>
        /// Any reward delivered while subscribed selects this panel's theme; adId is not checked.
        /// </summary>
        private void Mediator_OnAdRewarded(string adId, string viewId, AdMediator.MediatorReward reward)
        {
            ThemeManager.Instance.CardThemeFront = themeId;
            SetSelectionMarks();
        }

        /// <summary>
        /// Detaches both ad handlers so each ad show is handled once.
        /// </summary>
        private void Mediator_OnAdClosed(string adId, string viewId)
        {
            AdMediator.Mediator.OnAdRewarded -= Mediator_OnAdRewarded;
            AdMediator.Mediator.OnAdClosed -= Mediator_OnAdClosed;
        }
    }
}
