/*
 * Modal dialog that previews a theme and offers up to four ways to unlock it. Show creates the
 * dialog through UIElementList, stores its inputs and displays it. Initialize, the UIModalDialog
 * override, then builds one button per label, fills the texts and chooses a preview. Given sprites
 * fill the fixed image slots; a null array instead shows a ThemePanelView built from the game
 * theme's loaded bundle. Each button reports its position through SendResponse, and Close reports
 * -1.
 */
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using CardGameSystem.Theme;

namespace CardGameSystem
{
    [HideMonoScript]
    public class ThemePurchaseDialog : UIModalDialog
    {
        private Sprite[] sprites;
        private string title;
        private string description;
        private string price;
        private string[] buttons;

        /// <summary>
        /// Game theme number; read only when no sprites are supplied.
        /// </summary>
        public int themeIndex;

        [Space, SerializeField]
        public TextMeshProUGUI titleText;
        [SerializeField]
        public TextMeshProUGUI priceText;
        [SerializeField]
        public TextMeshProUGUI descrText;
        [SerializeField]
        public Image[] images;
        [SerializeField]
        public ThemePanelView themeView;
        [SerializeField]
        public Image shadowImage;
        [SerializeField]
        public GridLayoutGroup layoutGroup;

        [Space, SerializeField]
        public Transform buttonPanel;
        [SerializeField]
        public ThemePurchaseDialogButton buttonPrefab;

        public static void Show(int index, Sprite[] sprites, string title, string description, string price, string[] buttons, UnityAction<int> callback)
        {
            ThemePurchaseDialog dlg = UIElementList.CreateElement<ThemePurchaseDialog>();

            if (dlg != null)
            {
                dlg.themeIndex = index;
                dlg.sprites = sprites;
                dlg.title = title;
                dlg.description = description;
                // A null price becomes an empty string so the price label never receives null.
                dlg.price = price != null ? price : string.Empty;
                dlg.buttons = buttons;
                // The callback receives the button position, or -1 when closed.
                dlg.callbackResponse = callback;
                dlg.Show();
            }
        }

        /// <summary>
        /// Hiding runs through the animator's Visible flag.
        /// </summary>
        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        #region Button Callbacks

        public void Close()
        {
            SendResponse((int)-1);
        }

        #endregion
        protected override void Initialize()
        {
            // Button i sends i, so at most four labels can be passed; a fifth would index past
            // this array.
            UnityAction[] listeners = new UnityAction[]{
                delegate
                {
                    SendResponse((int)0);
                },
                delegate
                {
                    SendResponse((int)1);
                },
                delegate
                {
                    SendResponse((int)2);
                },
                delegate
                {
                    SendResponse((int)3);
                },
            };

            if (buttons != null)
            {
                for (int i = 0; i < buttons.Length; ++i)
                {
                    ThemePurchaseDialogButton button = Instantiate(buttonPrefab);
                    button.text = buttons[i];
                    button.transform.SetParent(buttonPanel, false);
                    Button but = button.GetComponent<Button>();
                    // Clears any prefab listeners so each button sends only its own position.
                    but.onClick.RemoveAllListeners();
                    but.onClick.AddListener(listeners[i]);
                }
            }

            titleText.text = title;
            descrText.text = description;
            priceText.text = price;

            // Image slots beyond the sprites supplied are hidden; with a null array all of them
            // are hidden.
            for (int i = 0; i < images.Length; i++)
            {
                if (sprites != null && i < sprites.Length)
                {
                    images[i].gameObject.SetActive(true);
                    images[i].sprite = sprites[i];
                }
                else
                {
                    images[i].gameObject.SetActive(false);
                }
            }

            // Null sprites marks a game theme. The preview reads the bundle loaded under that
            // theme's item id, so the bundle must already be loaded.
            if (sprites == null)
            {
                themeView.gameObject.SetActive(true);

                string itemId = ThemeManager.Instance.GetGameThemeId(themeIndex);

                IDictionary<string, Sprite> sprites = AssetBundleManager.Instance.GetObjects<Sprite>(itemId);

                themeView.Setup(themeIndex, sprites);
            }
            else
            {
                // A single sprite gets a larger 200 by 220 cell and no shadow.
                if (sprites.Length == 1)
                {
                    layoutGroup.cellSize = new Vector2(200.0f, 220.0f);
                    shadowImage.gameObject.SetActive(false);
                }

                themeView.gameObject.SetActive(false);
            }
        }
    }
}
