/*
 * Shows the result dialog for a won single game. It plays a fanfare, spawns the win particle
 * effect, and fills in the move count, play time, play score, time bonus and total from
 * GameStateManager. The best score text is passed in by the caller of ShowDialog. All three medal
 * images get the same sprite, chosen from the day of the month.
 */
using CardGameDef;
using CyveTix.Game.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class SingleResultDialog : UIModalDialog
    {
        /// <summary>
        /// SetTrophy reads indexes 0 to 3, so the list needs at least four sprites.
        /// </summary>
        public List<Sprite> medalList = new List<Sprite>();

        public TextMeshProUGUI timeText;
        public TextMeshProUGUI moveText;
        public TextMeshProUGUI undoText;
        public TextMeshProUGUI playScoreText;
        public TextMeshProUGUI timeScoreText;
        public TextMeshProUGUI bestScoreText;
        public TextMeshProUGUI currScoreText;
        public Image medal1Image;
        public Image medal2Image;
        public Image medal3Image;
        public ParticleSystem winEffect;

        public static void ShowDialog(string bestScore, UnityAction<int> callback = null)
        {
            var dialog = UIElementList.CreateElement<SingleResultDialog>();
            if (dialog != null)
            {
                dialog.bestScoreText.text = bestScore;
                dialog.callbackResponse = callback;
                dialog.Show();
            }
        }

        /// <summary>
        /// count % 4 cycles through the first four medals; with the day of the month, day 14 gives
        /// index 2 and day 31 gives index 3.
        /// </summary>
        void SetTrophy(int count)
        {
            int index = count % 4;

            medal1Image.sprite = medalList[index];
            medal2Image.sprite = medalList[index];
            medal3Image.sprite = medalList[index];
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        /// <summary>
        /// Response -1 goes to the callback passed to ShowDialog; that callback may be null.
        /// </summary>
        public void Close()
        {
            SendResponse(-1);
        }

        protected override void Initialize()
        {
            SoundPlayer.PlaySound("fanfar", 1.0f);
            Instantiate(winEffect);

            var gameMode = GameStateManager.Instance.Mode;
            int scores = GameStateManager.Instance.Scores;
            int timeBonus = GameStateManager.Instance.TimeBonus;
            // The total shown is the play score plus the time bonus, while playScoreText shows the
            // play score on its own.
            scores += timeBonus;

            // Zero-padded to three digits, so 7 moves show as 007; counts above 999 print all
            // their digits.
            moveText.text = GameStateManager.Instance.MoveCount.ToString("000");
            // Uses only the Hours, Minutes and Seconds parts of the time, so any whole days in the
            // play time are not shown.
            timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", GameStateManager.Instance.GameTime.Hours, GameStateManager.Instance.GameTime.Minutes, GameStateManager.Instance.GameTime.Seconds);
            playScoreText.text = GameStateManager.Instance.Scores.ToString("00000");
            timeScoreText.text = timeBonus.ToString("00000");
            currScoreText.text = scores.ToString("00000");

            var dateTime = System.DateTime.Now;
            SetTrophy(dateTime.Day);
        }
    }
}
