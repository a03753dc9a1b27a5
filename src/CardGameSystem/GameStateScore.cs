/*
 * Shows the game score as a five-digit zero-padded number, polled from the game state manager each
 * frame, and exposes itself through a static instance so other code can push a score directly.
 */
using TMPro;
using UnityEngine;

namespace CardGameSystem {
    public class GameStateScore : MonoBehaviour {
        public static GameStateScore Instance { get; private set; }
        public TextMeshProUGUI textScore;
        int score = -1;

        void Awake() {
            // Instance is replaced by whichever component wakes last.
            Instance = this;
            if (GameControlSettings.ShowGameInfo) {
                textScore.enabled = true;
                SetScore(GameStateManager.Instance.Scores, false);
            } else {
                // Update still calls SetScore while hidden, so the text stays current but is not
                // drawn.
                textScore.enabled = false;
            }
        }

        /// <summary>
        /// Passing forced rewrites the text even when the value is unchanged, e.g. after the label
        /// was changed elsewhere.
        /// </summary>
        public void SetScore(int score, bool forced = false) {
            if (this.score != score || forced) {
                this.score = score;
                textScore.text = score.ToString("00000");
            }
        }
        
        void Update() {
            SetScore(GameStateManager.Instance.Scores, false);
        }
    }
}
