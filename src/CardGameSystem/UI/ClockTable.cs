/*
 * Shows elapsed time since Start as minutes and seconds on four Number digits. Update adds each
 * frame's time to timer and assigns it to Time, and Time's setter refreshes the digits only when
 * the value changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardGameSystem.UI
{
    /// <summary>
    /// 必要なものだけここに記載する
    /// 
    /// 必要そうだから個別に切り出すのはダメだけど
    /// いや、多少はいいのか
    /// </summary>
    public class ClockTable : MonoBehaviour
    {
        /// <summary>
        /// Needs at least four entries: seconds ones, seconds tens, minutes ones and minutes tens.
        /// </summary>
        public List<Number> numbers = new List<Number>();

        public System.TimeSpan Time
        {
            get { return time; }
            set
            {
                // 有効桁を少数第３位までとする
                System.TimeSpan tsec = System.TimeSpan.FromSeconds(value.TotalSeconds);
                if (tsec != time)
                {
                    time = tsec;
                    UpdateNumbers();
                }
            }
        }

        /// <summary>
        /// Hours are not shown, so 3725 seconds, which is 1:02:05, displays as 02:05.
        /// </summary>
        void UpdateNumbers()
        {
            // 時刻の数値から数字を出力する
            int sec = time.Seconds;
            int min = time.Minutes;

            numbers[0].Value = sec % 10;
            numbers[1].Value = sec / 10;
            numbers[2].Value = min % 10;
            numbers[3].Value = min / 10;
        }

        private System.TimeSpan time = new System.TimeSpan();
        private System.TimeSpan timer = System.TimeSpan.Zero;

        void Start()
        {
            // time is already zero, so this assignment does not call UpdateNumbers and the digits
            // keep their existing values until the first change.
            Time = System.TimeSpan.Zero;
        }

        // Update is called once per frame
        void Update()
        {
            // deltaTime is converted to 100-nanosecond ticks, and any fraction of a tick is
            // dropped each frame.
            timer += System.TimeSpan.FromTicks((long)(UnityEngine.Time.deltaTime * System.TimeSpan.TicksPerSecond));
            Time = timer;
        }
    }
}
