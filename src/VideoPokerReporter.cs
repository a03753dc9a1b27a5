/*
 * Statistics reporter for video poker that sets the base Current to itself in Awake.
 * ReportStatistics fills each statistic from the static IsWin and Coins that
 * VideoPokerResultListener sets just before it calls Report, so the money and win counters depend
 * on that order. ValueChanged sends the player's money to a leaderboard on wins. It also forwards
 * the total play time to six progress entries, at most once every 60 seconds.
 */
using System;
using CyveTix.Game.Data;
using UnityEngine;

public class VideoPokerReporter : GameStatisticsReporter
{
    DateTime lastSend;

	public VideoPokerReporter()
	{
	}

    private void Awake()
    {
        Current = this;
        lastSend = DateTime.Now;
    }

    /// <summary>
    /// On a win, MoneyEarned receives the net gain. On a loss, MoneyUsed receives Coins, which then
    /// holds the bet. PokerPlayed counts every round and PokerWins only winning rounds. Unlisted
    /// ids are ignored.
    /// </summary>
    protected override void ReportStatistics(StatisticsValue data)
    {
        if (data != null)
        {
            switch(data.Id)
            {
                case "Mode_MoneyEarned":
                    if (VideoPokerResultListener.IsWin)
                    {
                        data.Report(VideoPokerResultListener.Coins);
                    }
                    break;
                case "Mode_MoneyUsed":
                    if (!VideoPokerResultListener.IsWin)
                    {
                        data.Report(VideoPokerResultListener.Coins);
                    }
                    break;
                case "Mode_PokerPlayed":
                        data.Report(1);
                    break;
                case "Mode_PokerWins":
                    if ( VideoPokerResultListener.IsWin)
                    {
                        data.Report(1);
                    }
                break;
                case "Mode_TotalTime":
                    // Reports the running game time kept by GameStateManager, not a per-round
                    // value.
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
                case "Mode_MoneyEarned":
                    // Only statistics carrying a LeaderboardId key report a score. The score is
                    // the player's total money from MoneyManager, not the round's winnings.
                    if (data.HasKey("LeaderboardId"))
                    {
                        if(VideoPokerResultListener.IsWin)
                        {
                            EldeTo.Gamer.GamerService.ReportScore(data["LeaderboardId"], MoneyManager.Instance.Money);
                        }
                    }
                    break;
                case "System_TotalTime":
                    // lastSend starts at Awake and resets on each send. Changes within 60 seconds
                    // are dropped, not queued, so the next change after that sends its own current
                    // value.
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
