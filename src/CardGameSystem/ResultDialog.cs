/*
 * Shows the win screen. Initialize plays the fanfare, spawns the win particle effect, and fills
 * moves, time and the score lines from GameStateManager. The best score comes from the mode's
 * "Mode_Score" statistic. The three trophy sprites are picked from the day of ChallengeManager's
 * selected date. Close reports -1 through the optional callback.
 */
using System.Collections.Generic;
using CyveTix.Game.UI;
using EldeTo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using CyveTix.Game.Data;
using I2.Loc;

namespace CardGameSystem
{
    public class ResultDialog : UIModalDialog
    {
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI moveText;
        public TextMeshProUGUI undoText;

        public TextMeshProUGUI playScoreText;
        public TextMeshProUGUI timeScoreText;
        public TextMeshProUGUI bestScoreText;
        public TextMeshProUGUI currScoreText;

        public Image shieldImage;
        public Image swordImage;
        public Image crownImage;
        public Image pushImage;

        public ParticleSystem winEffect;

        public List<Sprite> shieldList = new List<Sprite>();
        public List<Sprite> swordList = new List<Sprite>();
        public List<Sprite> crownList = new List<Sprite>();

        public static void ShowDialog(UnityAction<int> callback = null)
        {
            ResultDialog dlg = UIElementList.CreateElement<ResultDialog>();
            if (dlg != null)
            {
                dlg.callbackResponse = callback;
                dlg.Show();
            }
        }

        private void SetTrophy(int shield, int sword, int crown)
        {
            // Each index wraps by its list size: 31 for shields and 6 for swords and crowns. Day
            // 17 gives shield 17, sword 5 and crown 5. The lists therefore need at least 31, 6 and
            // 6 sprites.
            int sIdx = shield;
            sIdx %= 31;

            int swIdx = sword;
            swIdx %= 6;

            int cIdx = crown;
            cIdx %= 6;

            shieldImage.sprite = shieldList[sIdx];
            swordImage.sprite = swordList[swIdx];
            crownImage.sprite = crownList[cIdx];

            // A white tint shows each sprite in its own colors.
            shieldImage.color = Color.white;
            swordImage.color = Color.white;
            crownImage.color = Color.white;
            pushImage.color = Color.white;
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        public void Close()
        {
            SendResponse(-1);
        }

        protected override void Initialize()
        {
            SoundPlayer.PlaySound("fanfar");

            Instantiate(winEffect);

            GameMode gameMode = GameStateManager.Instance.Mode;
            // With no current mode there is no statistic, and the best score label stays empty.
            StatisticsValue sv = gameMode != null ? gameMode.GetStatisticsValueData("Mode_Score") : null;

            int scores = GameStateManager.Instance.Scores;
            int timeScore = GameStateManager.Instance.TimeBonus;
            // The total adds the time bonus to the play score: 1200 plus 300 shows "01500" as the
            // current score, while the play score label shows "01200".
            scores += timeScore;

            moveText.text = GameStateManager.Instance.MoveCount.ToString("000");
            timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", GameStateManager.Instance.GameTime.Hours, GameStateManager.Instance.GameTime.Minutes, GameStateManager.Instance.GameTime.Seconds);

            playScoreText.text = GameStateManager.Instance.Scores.ToString("00000");
            timeScoreText.text = timeScore.ToString("00000");
            bestScoreText.text = sv != null ? sv.ToBestValue() : string.Empty;
            currScoreText.text = scores.ToString("00000");

            // Set Trophy Cup by the selected challenge day
            System.DateTime challengeDate = ChallengeManager.SelectedDate;
            // The day of the month, 1–31, is used for all three trophy parts.
            int day = challengeDate.Day;
            SetTrophy(day, day, day);
        }
    }
}
