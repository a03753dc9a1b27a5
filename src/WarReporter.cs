using CardGameSystem;
using CyveTix.Game.Data;
using System;
using UnityEngine;

/// <summary>
/// Statistics reporter for War that sets the base Current to itself in Awake. It counts played
/// rounds and total time on every report. It reads the tri-state WarControl.IsWin, where 1 is a
/// win, -1 a loss and 0 a draw, and adds one to exactly one outcome counter per report.
/// ValueChanged forwards the total play time to six progress entries, at most once every 60
/// seconds.
/// </summary>
public class WarReporter : GameStatisticsReporter
{
    DateTime lastSend;
    public WarReporter()
	{
	}

    private void Awake()
    {
        Current = this;
        lastSend = DateTime.Now;
    }

    protected override void ReportStatistics(StatisticsValue data)
    {
        if (data != null)
        {
            switch(data.Id)
            {
                // Every report counts one played round, whatever the outcome.
                case "Mode_WarPlayed":
                        data.Report(1);
                    break;
                case "Mode_WarWinned":
                    // Only IsWin equal to 1 counts as a win, so any value other than 1, -1 or 0
                    // matches no outcome counter.
                    if(WarControl.IsWin == 1)
                    {                    
                        data.Report(1);
                    }
                    break;
                case "Mode_WarLosed":
                    if(WarControl.IsWin == -1)
                    {
                        data.Report(1);
                    }
                    break;
                case "Mode_WarDraws":
                    if(WarControl.IsWin == 0)
                    {
                        data.Report(1);
                    }
                    break;
                case "Mode_TotalTime":
                    // Reports the running game time kept by GameStateManager.
                    data.Report(CardGameSystem.GameStateManager.Instance.GameTime);
                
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
                    // lastSend starts at Awake and resets on each send. Changes within 60 seconds
                    // are dropped, so the first send can only happen a minute after Awake.
                    if((DateTime.Now - lastSend).TotalSeconds > 60)
                    {
                        lastSend = DateTime.Now;
                        float time = (float)data.GetDoubleValue();

                        // Every progress id receives the same total time value.
                        EldeTo.Gamer.GamerService.ReportProgress("time1", time);
                        EldeTo.Gamer.GamerService.ReportProgress("time5", time);
                        EldeTo.Gamer.GamerService.ReportProgress("time10", time);
                        EldeTo.Gamer.GamerService.ReportProgress("time25", time);
                        EldeTo.Gamer.GamerService.ReportProgress("time50", time);
                        EldeTo.Gamer.GamerService.ReportProgress("time100", time);
                    }
                    break;
            }
        }
    }
}
