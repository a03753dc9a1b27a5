/*
 * Shows the player's money as "$ " plus a five-digit zero-padded number, polling the money manager
 * every frame and rewriting the text only when the amount changes.
 */
using TMPro;
using UnityEngine;

namespace CardGameSystem {
    public class GameStateMoney : MonoBehaviour {
        public TextMeshProUGUI textScore;

        int score;

        void Awake() {
            // -1 marks "nothing shown yet", so the first call writes the text unless the money is
            // itself -1.
            score = -1;
            SetScore(MoneyManager.Instance.Money);
        }

        void SetScore(int score) {
            if (this.score != score) {
                this.score = score;
                // "00000" pads to at least five digits: 42 shows "$ 00042", while 123456 shows all
                // six digits.
                textScore.text = "$ " + score.ToString("00000");
            }
        }
        
        void Update() {
            SetScore(MoneyManager.Instance.Money);
        }
    }
}
