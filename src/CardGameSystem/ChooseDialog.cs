/*
 * Modal chooser that lists options as clickable items, can add a second group after a separator,
 * and puts up to three footer buttons below. Items report their position as a non-negative index.
 * Footer buttons report -1, -2 or -3. Every choice goes through SendResponse to the callback
 * passed to Show.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ChooseDialog : UIModalDialog
    {
        public TextMeshProUGUI textTitle;
        public Transform ContentPanel;
        public ChooseDialogItem itemPrefab;
        public GameObject separator;
        public ChooseBoxButton buttonPrefab;
        public Transform ButtonContent;
        private string title;
        private string[] options;
        private string[] buttons;
        private string[] moreGames;

        public static ChooseDialog Show(string title, string[] options, string[] buttons, UnityAction<int> callback)
        {
            var dialog = UIElementList.CreateElement<ChooseDialog>();
            if (dialog != null)
            {
                dialog.title = title;
                dialog.options = options;
                dialog.buttons = buttons;
                dialog.moreGames = null;
                dialog.callbackResponse = callback;
                dialog.Show();
            }

            return dialog;
        }

        /// <summary>
        /// Like the four-argument overload, but it also fills moreGames and returns nothing. The
        /// dialog therefore can't be kept by the caller.
        /// </summary>
        public static void Show(string title, string[] options, string[] moreGames, string[] buttons, UnityAction<int> callback)
        {
            var dialog = UIElementList.CreateElement<ChooseDialog>();
            if (dialog != null)
            {
                dialog.title = title;
                dialog.options = options;
                dialog.buttons = buttons;
                dialog.moreGames = moreGames;
                dialog.callbackResponse = callback;
                dialog.Show();
            }
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        protected override void Initialize()
        {
            // A null or empty title leaves the prefab's own title text in place.
            if (!string.IsNullOrEmpty(title))
            {
                textTitle.text = title;
            }

            if (options != null)
            {
                for (int i = 0; i < options.Length; ++i)
                {
                    var item = Instantiate(itemPrefab);
                    item.Text = options[i];
                    item.Id = i;
                    var button = item.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    // item is declared inside the loop body, so each listener reads its own item's
                    // Id rather than the last one created.
                    button.onClick.AddListener(() => { SendResponse(item.Id); });
                    item.transform.SetParent(ContentPanel, false);
                }
            }
            // The separator and the second group are only added when moreGames has entries.
            if (moreGames != null && moreGames.Length > 0)
            {
                var newSeparator = Instantiate(separator);
                newSeparator.transform.SetParent(ContentPanel, false);
                for (int i = 0; i < moreGames.Length; ++i)
                {
                    var item = Instantiate(itemPrefab);
                    item.Text = moreGames[i];
                    // Ids in the second group continue after the options. With three options, two
                    // more games get ids 3 and 4, so the callback can tell the groups apart.
                    item.Id = options.Length + i;
                    var button = item.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => { SendResponse(item.Id); });
                    item.transform.SetParent(ContentPanel, false);
                }
            }
            CreateButtons();
        }

        private void CreateButtons()
        {
            // Footer responses are negative so they never clash with item ids. The first button
            // sends -1, the second -2 and the third -3.
            var events = new UnityAction[]
            {
                () => { SendResponse(-1); },
                () => { SendResponse(-2); },
                () => { SendResponse(-3); },
            };
            // Labels past the third are ignored, because only three responses exist.
            int max = buttons.Length > 3 ? 3 : buttons.Length;
            for (int i = 0; i < max; ++i)
            {
                var go = Instantiate(buttonPrefab);
                go.Text = buttons[i];
                var button = go.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(events[i]);
                go.transform.SetParent(ButtonContent, false);
            }
        }

        private void Selected(int index)
        {
            SendResponse(index);
        }

        public void MoreGames()
        {
            // Sends the same -2 as the second footer button.
            SendResponse(-2);
        }
    }
}
