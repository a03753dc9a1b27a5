/*
 * Turns three hand RectTransforms to show local system time, setting them in Awake and then once
 * every 21 frames.
 */
using UnityEngine;

namespace CardGameSystem
{
	/// <summary>
	/// 時間表示時計
	/// </summary>
	public class Clock : MonoBehaviour
	{
		public RectTransform hLine;
		public RectTransform mLine;
		public RectTransform sLine;

		// 途中での更新を防ぐため
		int ticks = 0;

		void Awake()
		{
			System.DateTime dateTime = System.DateTime.Now;

			// 初期値
			SetTime(dateTime);
		}

		// 時間から角度を算出し設定
		void SetTime(System.DateTime dateTime)
		{
			// An hour is 30 degrees and a minute or second is 6 degrees. The hour hand also gets
			// an integer share of the minutes, so 15:45 gives -450 - 22 = -472 degrees, the same
			// as -112.
			int h = dateTime.Hour;
			int m = dateTime.Minute;
			int s = dateTime.Second;

			// 時針は分針角度も考慮
			int diff = -30 * m / 60;

			// 時計回りに回すのでマイナスを付与
			hLine.rotation = Quaternion.Euler(0, 0, -30 * h + diff);
			mLine.rotation = Quaternion.Euler(0, 0, -6 * m);
			sLine.rotation = Quaternion.Euler(0, 0, -6 * s);
		}

		void Update()
		{
			// 20フレーム毎に時刻を取得、更新
			ticks++;
			// ticks has to reach 21 before it resets, so the time is read every 21 frames.
			if (ticks > 20)
			{
				ticks = 0;
				SetTime(System.DateTime.Now);
			}
		}
	}
}
