// The choice box: an optional title over a column of buttons; the pressed button's index goes to the callback (written from its callers, like ChooseBoxScroll).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ChooseBox : CyveTix.Game.UI.UIModalDialog
    {
        /// <summary>
        /// Read when a box is shown, so callers set it just before Show and put it back after.
        /// </summary>
        public static int Width = 400;
        private string title;
        private string[] buttons;
        public RectTransform BoxTransform;
        public RectTransform TitleBox;
        public ChooseBoxButton ButtonPrefab;
        public Transform ButtonContent;
        public TextMeshProUGUI titleText;

        public static ChooseBox Show(string[] buttons, UnityAction<int> callback)
        {
            return Show(null, buttons, callback);
        }

        public static ChooseBox Show(string title, string[] buttons)
        {
            return Show(title, buttons, null);
        }

        public static ChooseBox Show(string title, string[] buttons, UnityAction<int> callback)
        {
            var dialog = CyveTix.Game.UI.UIElementList.CreateElement<ChooseBox>();
            if (dialog != null)
            {
                dialog.title = title;
                dialog.buttons = buttons;
                dialog.callbackResponse = callback;
                dialog.Show();
            }

            return dialog;
        }

        protected override void Initialize()
        {
            // One row per button, each the prefab's minimum layout height plus the list spacing.
            float buttonHeight = ButtonPrefab.GetComponent<LayoutElement>().minHeight;
            buttonHeight += ButtonContent.GetComponent<VerticalLayoutGroup>().spacing;
            float height = 32 + buttons.Length * buttonHeight;
            if (title != null)
            {
                titleText.text = title;
                height += TitleBox.sizeDelta.y;
            }
            else
            {
                TitleBox.gameObject.SetActive(false);
            }

            BoxTransform.sizeDelta = new Vector2(Width, height);
            for (int i = 0; i < buttons.Length; ++i)
            {
                int index = i;
                var go = Instantiate(ButtonPrefab);
                go.Text = buttons[i];
                var button = go.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => { SendResponse(index); });
                go.transform.SetParent(ButtonContent, false);
            }
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }
    }
}
