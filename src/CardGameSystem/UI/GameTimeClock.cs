/*
 * Shows the elapsed game time as minutes and seconds, polled each frame from the game state
 * manager and hidden entirely when game info is turned off.
 */
using System;
using TMPro;
using UnityEngine;

namespace CardGameSystem.UI {
    public class GameTimeClock : MonoBehaviour {
        public static GameTimeClock Instance { get; private set; }
        public TextMeshProUGUI textClock;
        /// <summary>
        /// -1 ticks marks "nothing shown yet", so the first real time is always written.
        /// </summary>
        long ticks = -1;

        void Awake() {
            Instance = this;
            if (GameControlSettings.ShowGameInfo) {
                textClock.enabled = true;
                SetTime(GameStateManager.Instance.GameTime, false);
            } else {
                textClock.enabled = false;
            }
        }

        public void SetTime(TimeSpan time, bool forced = false) {
            if (time.Ticks != ticks || forced) {
                // TimeSpan.Minutes is only the minutes component, so 1:05:03 shows "05:03" and
                // hours are not shown.
                textClock.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                // Comparing full ticks means the text is rebuilt for every sub-second change even
                // when the displayed seconds stay the same.
                ticks = time.Ticks;
            }
        }

        void Update() {
            SetTime(GameStateManager.Instance.GameTime, false);
        }
    }
}
