/*
 * A modal rate prompt with three buttons that reports the player's choice as an int through the
 * callback given to Show.
 */
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameRateLibrary
{
    /// <summary>
    /// Index 1 is returned by Remind later and 2 by the No button, as GameRateBox reads them.
    /// </summary>
    public class GameRateBoxDialog : UIModalDialog
    {
        public Button[] buttons;

        public static void Show(UnityAction<int> callback)
        {
            // If no element is created, the callback is never invoked.
            GameRateBoxDialog rateBoxDialog = UIElementList.CreateElement<GameRateBoxDialog>();
            if (rateBoxDialog != null)
            {
                rateBoxDialog.callbackResponse = callback;
                rateBoxDialog.Show();
            }
        }

        protected override void HideDialog()
        {
            if (animator != null)
            {
                // Hiding goes through the Animator's Visible flag, and without an animator this
                // does nothing.
                animator.SetBool("Visible", false);
            }
        }

        protected override void Initialize()
        {
            // The handler order sends 0 from buttons[0], the No response 2 from buttons[1] and
            // Remind later 1 from buttons[2], so at least three buttons must be assigned.
            UnityAction[] events = new UnityAction[3] { OnYesButtonSelected, OnNoButtonSelected, OnRemindLaterButtonSelected };

            for (int i = 0; i < 3; i++)
            {
                var button = buttons[i];
                // Old listeners are removed first, so repeated initialization does not stack
                // handlers.
                button.onClick.RemoveAllListeners();
                button.gameObject.SetActive(true);
                button.onClick.AddListener(events[i]);
            }
        }

        private void OnYesButtonSelected() => SendResponse(0);
        private void OnRemindLaterButtonSelected() => SendResponse(1);
        private void OnNoButtonSelected() => SendResponse(2);
    }
}
