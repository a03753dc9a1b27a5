/*
 * Shows a modal list of text buttons, optionally under a title, and reports the chosen button's
 * index through a callback. The static Show overloads create the dialog from the element list,
 * store the title, labels and callback, then call Show. The Initialize override sizes the box from
 * the label count and builds one button per label. Width and Height are static, so changing them
 * affects every dialog sized afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ChooseBoxScroll : CyveTix.Game.UI.UIModalDialog
    {
        public static int Width = 400;
        public static int Height = 300;
        private string title;
        private string[] buttons;
        public RectTransform BoxTransform;
        public RectTransform TitleBox;
        public RectTransform ButtonBox;
        public ChooseBoxButton ButtonPrefab;
        public Transform ButtonContent;
        public TextMeshProUGUI titleText;

        public static ChooseBoxScroll Show(string[] buttons, UnityAction<int> callback)
        {
            // Passing a null title makes Initialize hide the title box.
            return Show(null, buttons, callback);
        }

        public static ChooseBoxScroll Show(string title, string[] buttons, UnityAction<int> callback)
        {
            var dialog = CyveTix.Game.UI.UIElementList.CreateElement<ChooseBoxScroll>();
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
            BoxTransform.sizeDelta = new Vector2(Width, Height);
            var element = ButtonPrefab.GetComponent<LayoutElement>();
            // One row is the prefab's minimum height plus the layout spacing, e.g. 40 + 10 = 50.
            float buttonHeight = element.minHeight;
            var layout = ButtonContent.GetComponent<VerticalLayoutGroup>();
            buttonHeight += layout.spacing;
            if (title != null)
            {
                titleText.text = title;
                // The height is 132 plus one row per button, clamped between 200 and Height. With
                // 50-pixel rows, three buttons give 282, and six give 432, which is cut to 300.
                BoxTransform.sizeDelta = new Vector2(BoxTransform.sizeDelta.x, Mathf.Clamp(132f + buttons.Length * buttonHeight, 200f, Height));
            }
            else
            {
                TitleBox.gameObject.SetActive(false);
                if (ButtonBox != null)
                {
                    ButtonBox.offsetMax = new Vector2(ButtonBox.offsetMax.x, 0);
                }

                // Without a title the height is not clamped, so it can grow past Height.
                BoxTransform.sizeDelta = new Vector2(BoxTransform.sizeDelta.x, 32 + buttons.Length * buttonHeight);
            }

            CreateButtons();
        }

        private void CreateButtons()
        {
            var events = new UnityAction[buttons.Length];
            for (int i = 0; i < buttons.Length; ++i)
            {
                // Copy the index, because every closure shares the for-loop variable and capturing
                // i would make every button send buttons.Length.
                int j = i;
                events[i] = () => { SendResponse(j); };
            }

            for (int i = 0; i < buttons.Length; ++i)
            {
                var go = Instantiate(ButtonPrefab);
                go.Text = buttons[i];
                var button = go.GetComponentInChildren<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(events[i]);
                go.transform.SetParent(ButtonContent, false);
            }
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }
    }
}
