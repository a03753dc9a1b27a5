/*
 * Supplies this mode's values for statistics and forwards selected changes to the gamer service.
 * ReportStatistics answers each known id with a play count of 1, the current score or the current
 * game time. ValueChanged submits a new score to a leaderboard when one is configured, and sends
 * total play time to six progress ids at most once a minute.
 */
using System;
using CardGameSystem;
using CyveTix.Game.Data;
using EldeTo.Gamer;

public class SpeedTestReporter : GameStatisticsReporter
{
    DateTime lastSend;
    
    private void Awake()
    {
        Current = this;
        // Starting the timer at Awake means progress is first sent only after a minute has passed.
        lastSend = DateTime.Now;
    }

    protected override void ReportStatistics(StatisticsValue data)
    {
        if (data == null)
            return;
        
        switch (data.Id)
        {
            case "Mode_DealsPlayed":
                data.Report(1);
                break;
            
            case "Mode_Score":
                data.Report(GameStateManager.Instance.Scores);
                break;
            
            case "Mode_TotalScore":
                data.Report(GameStateManager.Instance.Scores);
                break;

            case "Mode_Time":
                data.Report(GameStateManager.Instance.GameTime);
                break;
            
            case "Mode_TotalTime":
                data.Report(GameStateManager.Instance.GameTime);
                break;
        }
    }

    protected override void ValueChanged(StatisticsValue data)
    {
        if (data == null)
            return;

        switch(data.Id)
        {
            case "Mode_Score":
                if (data.HasKey("LeaderboardId"))
                {
                    GamerService.ReportScore(data["LeaderboardId"], data.GetDoubleValue(), null);
                }

                break;
            
            case "System_TotalTime":
                // Throttles progress calls; each send restarts the minute.
                if ((DateTime.Now - lastSend).TotalSeconds > 60)
                {
                    lastSend = DateTime.Now;
                    var val = (float) data.GetDoubleValue();
                    GamerService.ReportProgress("time1", val, null);
                    GamerService.ReportProgress("time5", val, null);
                    GamerService.ReportProgress("time10", val, null);
                    GamerService.ReportProgress("time25", val, null);
                    GamerService.ReportProgress("time50", val, null);
                    GamerService.ReportProgress("time100", val, null);
                }
                break;
        }
    }
}
