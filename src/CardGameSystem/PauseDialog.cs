/*
 * Shows the pause menu, filled from GameStateManager's current moves, undos, play time and score.
 * The player's choice goes back through the callback: 0 for Resume and 1 for Abort.
 */
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

using I2.Loc;
using CyveTix.Game.Data;

namespace CardGameSystem
{
    public class PauseDialog : UIModalDialog
    {
        public TextMeshProUGUI moveText;
        public TextMeshProUGUI undoText;
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI scoreText;

        public static void Show(UnityAction<int> callback)
        {
            // When CreateElement returns null no dialog appears and the callback never runs.
            PauseDialog dlg = UIElementList.CreateElement<PauseDialog>();
            if (dlg != null)
            {
                dlg.callbackResponse = callback;
                dlg.Show();
            }
        }

        public void Resume()
        {
            SendResponse(0);
        }

        public void Abort()
        {
            SendResponse(1);
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        protected override void Initialize()
        {
            // "000" pads to three digits, so 7 shows as "007"; larger counts keep all their
            // digits.
            moveText.text = GameStateManager.Instance.MoveCount.ToString("000");
            undoText.text = GameStateManager.Instance.UndoCount.ToString("000");
            // 1 h 5 min 9 s shows as "01H 05M 09S"; TimeSpan.Hours holds only 0–23, so whole days
            // are not shown.
            timeText.text = string.Format("{0:D2}H {1:D2}M {2:D2}S", GameStateManager.Instance.GameTime.Hours, GameStateManager.Instance.GameTime.Minutes, GameStateManager.Instance.GameTime.Seconds);
            scoreText.text = GameStateManager.Instance.Scores.ToString("00000");
        }
    }
}
