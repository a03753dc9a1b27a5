/*
 * Shows one game (background) theme in a scrolling list: its title, lock state, chosen deck mark,
 * and either a Use button or a selected label. Setup loads the theme's bundle. When loading
 * finishes, the callback sets done, passes four named sprites to every child IImageSwitch and
 * decrements ThemeSelectionPanel's Tasks counter. Update then widens the panel after a half-second
 * wait. Selecting an owned theme schedules SwitchTheme half a second later; an unowned theme opens
 * ThemePurchaseDialog. The arrow methods cycle the deck mark with wraparound and save it per theme
 * through ThemeManager.
 */
using CardGameSystem.Theme;
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using EldeTo;
using EldeTo.Economy;
using I2.Loc;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ThemeGamePanel : MonoBehaviour, ISnapScrollRectContent
    {
        [SerializeField]
        public GameObject content;
        [SerializeField]
        public TextMeshProUGUI titleText;
        [SerializeField]
        public RectTransform buttonUse;
        [SerializeField]
        public RectTransform selectText;

        [Space, SerializeField]
        public Sprite[] lockSprites;

        [Space, SerializeField]
        public Image markImage;

        [SerializeField]
        public Image lockImage;

        /// <summary>
        /// Theme number; keys the catalog id, the bundle name and the stored deck mark.
        /// </summary>
        private int theme;
        private string itemId;
        /// <summary>
        /// Keys are Main, Lin, ButtonBig and ButtonSmall, the names the image switches look up.
        /// </summary>
        private Dictionary<string, Sprite> sprites;
        /// <summary>
        /// Supplied by the caller of Setup; each switches its texture when this theme is applied.
        /// </summary>
        private ThemeSwitcher[] themeSwitchers;
        /// <summary>
        /// Collected in Awake, so Setup must run after Awake for the load callback to reach them.
        /// </summary>
        private IImageSwitch[] switches;
        /// <summary>
        /// Grow animation state, used in Update exactly as in the card-front panel.
        /// </summary>
        private float time;
        private float waitTime;
        private bool done;
        /// <summary>
        /// True while a SwitchTheme call is pending, so repeated taps inside the delay schedule it
        /// only once.
        /// </summary>
        private bool invoked;

        /// <summary>
        /// Needs ThemeMarkSelector.Instance to still exist when this panel is destroyed.
        /// </summary>
        void OnDestroy()
        {
            ThemeMarkSelector.Instance.Loaded -= Mark_Loaded;

            AssetBundleManager.Instance.RemoveBundle(itemId);

            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }


        private void Awake()
        {
            ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
            transform.localScale = Vector3.zero;
            time = 1.0f;
            waitTime = 0.5f;
            transform.localScale = Vector3.zero;
            // GetComponentsInChildren also includes components on this object itself.
            switches = GetComponentsInChildren<IImageSwitch>();
        }

        public void UpdateLockState()
        {
            string itemId = ThemeManager.Instance.GetGameThemeId(theme);
            bool owns = EconomyService.IsItemOwned(itemId);
            // lockSprites needs at least two entries: 0 for owned, 1 for locked.
            int lockIndex = owns ? 0 : 1;
            lockImage.sprite = lockSprites[lockIndex];
        }

        // Update is called once per frame
        void Update()
        {
            waitTime -= Time.deltaTime;

            if (waitTime < 0.0f && done)
            {
                // With deltaTime capped at 0.05 s, each frame removes at most 20% of the remaining
                // time, so the width approaches 1 smoothly.
                time = Mathf.Clamp01(time - (Mathf.Clamp(Time.deltaTime, 0.0f, 1 / 20.0f) * 4.0f * time));
                Vector3 scale = new Vector3(1.0f - time, 1.0f, 1.0f);

                transform.localScale = scale;
            }
        }

        /// <summary>
        /// Does nothing until every mark bundle has loaded, though the sound still plays. From mark
        /// 0 with MarkThemeCount 4 it wraps to 3.
        /// </summary>
        public void SelectPrevMark()
        {
            SoundPlayer.PlaySound("accept");
            if (ThemeMarkSelector.Instance.IsDone)
            {
                int selectedMark = ThemeManager.Instance.GetThemeSelectedDeckMark(theme);
                selectedMark--;
                if (selectedMark < 0)
                    selectedMark = ThemeSettings.Settings.MarkThemeCount - 1;

                ThemeManager.Instance.SetThemeSelectedDeckMark(theme, selectedMark);
                markImage.sprite = ThemeMarkSelector.Instance.Get(selectedMark);
            }
        }

        /// <summary>
        /// With MarkThemeCount 4, mark 3 wraps to 0.
        /// </summary>
        public void SelectNextMark()
        {
            SoundPlayer.PlaySound("accept");

            if (ThemeMarkSelector.Instance.IsDone)
            {
                int selectedMark = ThemeManager.Instance.GetThemeSelectedDeckMark(theme);
                selectedMark++;
                if (selectedMark >= ThemeSettings.Settings.MarkThemeCount)
                    selectedMark = 0;

                ThemeManager.Instance.SetThemeSelectedDeckMark(theme, selectedMark);
                markImage.sprite = ThemeMarkSelector.Instance.Get(selectedMark);
            }
        }

        /// <summary>
        /// Exactly one of the Use button and the selected label is shown, depending on whether this
        /// theme is current. Either may be left unassigned.
        /// </summary>
        private void ThemeManager_ThemeChanged()
        {
            if (ThemeManager.Instance.ThemeIndex == theme)
            {
                buttonUse?.gameObject.SetActive(false);
                selectText?.gameObject.SetActive(true);
            }
            else
            {
                buttonUse?.gameObject.SetActive(true);
                selectText?.gameObject.SetActive(false);
            }
        }

        public void Init()
        {
            time = 1.0f;
            UpdateLockState();
        }

        /// <summary>
        /// Besides starting the load, shows the title, lock, deck mark and the Use/selected state.
        /// </summary>
        public void Setup(int theme, ThemeSwitcher[] themeSwitchers)
        {
            this.theme = theme;
            this.themeSwitchers = themeSwitchers;

            itemId = ThemeManager.Instance.GetGameThemeId(theme);

            AssetBundleManager.Instance.CreateBundle(itemId, "background", "theme" + theme);

            AssetBundleManager.Instance.LoadObjects(itemId, typeof(Sprite), true).Then(() =>
            {
                done = true;

                sprites = new Dictionary<string, Sprite>();
                sprites.Add("Main", AssetBundleManager.Instance.Get<Sprite>(itemId, "Main"));
                sprites.Add("Lin", AssetBundleManager.Instance.Get<Sprite>(itemId, "Lin"));
                sprites.Add("ButtonBig", AssetBundleManager.Instance.Get<Sprite>(itemId, "ButtonBig"));
                sprites.Add("ButtonSmall", AssetBundleManager.Instance.Get<Sprite>(itemId, "ButtonSmall"));

                foreach (IImageSwitch im in switches)
                {
                    im.SetImage(theme, sprites);
                }

                ThemeSelectionPanel.Instance.Tasks--;
            });

            CatalogItem item = EconomyService.GetCatalogItem(itemId);
            UpdateLockState();

            string theme_name = item.GetTitle();
            titleText.text = theme_name;

            // Marks may still be loading; Mark_Loaded fills in the image once they finish.
            ThemeMarkSelector.Instance.Loaded += Mark_Loaded;

            int mark = ThemeManager.Instance.GetThemeSelectedDeckMark(theme);
            // Get returns null before all marks load, so the image is hidden until Mark_Loaded
            // runs.
            markImage.sprite = ThemeMarkSelector.Instance.Get(mark);
            if (markImage.sprite == null)
            {
                markImage.enabled = false;
            }

            if (ThemeManager.Instance.ThemeIndex == theme)
            {
                buttonUse?.gameObject.SetActive(false);
                selectText?.gameObject.SetActive(true);
            }
            else
            {
                buttonUse?.gameObject.SetActive(true);
                selectText?.gameObject.SetActive(false);
            }
        }

        private void Mark_Loaded()
        {
            int mark = ThemeManager.Instance.GetThemeSelectedDeckMark(theme);
            markImage.sprite = ThemeMarkSelector.Instance.Get(mark);
            markImage.enabled = true;
        }

        public void SetVisible(bool visible)
        {
            // Calls SetActive only when the state actually changes.
            if (content != null && content.activeSelf != visible)
                content.SetActive(visible);
        }

        /// <summary>
        /// Runs through Invoke by name, so renaming it stops the delayed call. It clears invoked so
        /// the theme can be chosen again.
        /// </summary>
        void SwitchTheme()
        {
            invoked = false;

            ThemeManager.Instance.ThemeIndex = theme;

            AssetBundleManager.Instance.CopyAssets(itemId, "gtheme");

            UpdateLockState();

            // Each switcher is told the new theme index once the theme becomes current.
            if (themeSwitchers != null)
                for (int i = 0; i < themeSwitchers.Length; i++)
                    themeSwitchers[i].SwitchTexture(theme);
        }

        public string[] LocalizeStrings(string[] values)
        {
            List<string> items = new List<string>();
            for (int i = 0; i < values.Length; i++)
                items.Add(ScriptLocalization.Get(values[i]));
            return items.ToArray();
        }

        /// <summary>
        /// Returns without effect when no catalog id exists for this theme.
        /// </summary>
        public void SelectTheme()
        {
            Debug.Log("SelectTheme()");
            string itemId = ThemeManager.Instance.GetGameThemeId(theme);

            if (itemId != null)
            {
                if (EconomyService.IsItemOwned(itemId))
                {
                    if (!invoked)
                    {
                        invoked = true;

                        // The half-second delay comes before the theme is applied; the sound plays
                        // immediately.
                        Invoke("SwitchTheme", 0.5f);
                        SoundPlayer.PlaySound(0);
                    }
                }
                else
                {
                    SoundPlayer.PlaySound(0);

                    CatalogItem item = EconomyService.GetCatalogItem(itemId);

                    string themeTitle = item.GetTitle();
                    string themeDescr = item.GetDescription();
                    string themePrice = item.GetPrice("RM");

                    List<string> buttons = new List<string>();

                    // Child items show the parent's title where the price would be and offer only
                    // the premium option.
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


                    if (item.CanBePurchasedWithCurrency("VC"))
                    {
                        if (AdMediator.Mediator.IsLoaded("main_reward"))
                        {
                            buttons.Add("USE TODAY FOR FREE");
                        }
                    }

                    // Passing null sprites makes the dialog build its preview from this theme's
                    // loaded bundle via the index.
                    ThemePurchaseDialog.Show(theme, null, themeTitle, themeDescr, themePrice, LocalizeStrings(buttons.ToArray()), (index) =>
                    {
                        // Ignores -1 from closing the dialog.
                        if (index >= 0 && index < buttons.Count)
                        {
                            if (buttons[index] == "BUY")
                            {
                                // The player chose "Yes"

                                // let him buy..
                                EconomyService.PurchaseItem(itemId, "RM", (result) =>
                                {
                                    // Sets invoked as SelectTheme does, so a tap during the delay
                                    // does not schedule a second switch.
                                    invoked = true;
                                    Invoke("SwitchTheme", 0.5f);
                                },
                            (error) =>
                            {
                            });
                            }

                            if (buttons[index] == "BECOME PREMIUM USER")
                            {
                                GameSettings.PremiumUser(null);
                            }
                        }
                    });
                }
            }
        }

        private void Mediator_OnAdRewarded(string adId, string viewId, AdMediator.MediatorReward reward)
        {

        }

        private void Mediator_OnAdClosed(string adId, string viewId)
        {
            // Removes both ad handlers from the mediator.
            AdMediator.Mediator.OnAdRewarded -= Mediator_OnAdRewarded;
            AdMediator.Mediator.OnAdClosed -= Mediator_OnAdClosed;
        }


    }
}
