/*
 * Registers itself as the current GameStatisticsReporter on Awake. It reports game time and the
 * static Solved count for two statistic ids. When the system total time changes, it passes that
 * value as progress to six achievement ids. Values with any other id are ignored.
 */
using UnityEngine;
using CyveTix.Game.Data;
using CardGameSystem;
using EldeTo.Gamer;

// Singleton that handle custom game stats reports.
public class LevelReporter : GameStatisticsReporter
{
    public static int Solved;

    // Setup global instance of LevelReporter.
    void Awake()
    {
        GameStatisticsReporter.Current = this;
    }

    protected override void ReportStatistics(StatisticsValue data)
	{
		if (data != null)
		{
			switch (data.Id)
			{
			    case "Mode_TotalTime":
					data.Report(GameStateManager.Instance.GameTime);
					break;

                case "Mode_LevelSolved":
					data.Report((long)Solved);
					break;
			}
		}
	}

	protected override void ValueChanged(StatisticsValue data)
	{
		if (data != null)
		{
			switch (data.Id)
			{
                case "System_TotalTime":
                    // The same elapsed time goes to every id.
                    var time = (float)data.GetDoubleValue();

					GamerService.ReportProgress("time1", time);
					GamerService.ReportProgress("time5", time);
					GamerService.ReportProgress("time10", time);
					GamerService.ReportProgress("time25", time);
					GamerService.ReportProgress("time50", time);
					GamerService.ReportProgress("time100", time);
					break;
			}
		}
	}
}
