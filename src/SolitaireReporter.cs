/*
 * Maps the finished game's state from GameStateManager onto statistic values, and turns updated
 * statistics into leaderboard scores and achievement progress. ReportStatistics decides, per
 * statistic id, what the game just played adds; most ids count only on a win or a daily challenge.
 * ValueChanged forwards updated values through GamerService. Awake registers the instance as
 * Current.
 */
using System.Collections.Generic;
using CyveTix.Game.Data;
using CardGameSystem;
using EldeTo.Gamer;
using EldeTo.Economy;

public class SolitaireReporter : GameStatisticsReporter
{
    private void Awake()
    {
        Current = this;
    }
    
    private static Dictionary<string, int> rows;
    
    private static Dictionary<string, int> dailyGames;    
    
    #region implemenation

    /// <summary>
    /// Null values and unknown ids report nothing.
    /// </summary>
    protected override void ReportStatistics(StatisticsValue data)
    {
        if (data == null)
            return;

        switch (data.Id)
        {
            case "Mode_Score":
                if (GameStateManager.Instance.IsWin)
                    data.Report(GameStateManager.Instance.TotalScore);
                break;

            // Every game counts, won or lost.
            case "Mode_DealsPlayed":
                data.Report(1);
                break;

            // A win adds 1 to both economy counters; a loss adds 0 to the on-row counter.
            case "Mode_DealsSolved":
                if (GameStateManager.Instance.IsWin) 
                {
                    data.Report(1);
                    EconomyService.AddStatistic("DealsSolved", 1);
                    EconomyService.AddStatistic("DealsSolvedOnRow", 1);
                }
                else
                    EconomyService.AddStatistic("DealsSolvedOnRow", 0);
                    
                break;

            case "Mode_MoneyEarned":
                // Needs a win and a "Reward" key, and int.Parse throws on non-numeric text. A
                // reward of "50" reports 50 and adds 50 to the player's money.
                if (GameStateManager.Instance.IsWin && data.HasKey("Reward"))
                {
                    int value = int.Parse(data["Reward"]);
                    data.Report(value);
                    MoneyManager.Instance.Money += value;
                }
                break;
                                
            // The daily counters count only challenge games, and the solved counter also needs a
            // win.
            case "Mode_DailyPlayed":
                if (GameStateManager.Instance.Challenge)
                    data.Report(1);
                break;

            case "Mode_DailySolved":
                if (GameStateManager.Instance.IsWin && GameStateManager.Instance.Challenge)
                    data.Report(1);
                break;

            // Mode_Time counts only won games, while Mode_TotalTime counts every game.
            case "Mode_Time":
                if (GameStateManager.Instance.IsWin)
                    data.Report(GameStateManager.Instance.GameTime);
                break;

            case "Mode_TotalScore":
                if (GameStateManager.Instance.IsWin)
                    data.Report(GameStateManager.Instance.TotalScore);
                break;

            case "Mode_TotalTime":
                data.Report(GameStateManager.Instance.GameTime);
                break;

            case "Mode_UndosUsed":
                data.Report(GameStateManager.Instance.UndoCount);
                break;

            // A loss resets the streak instead of adding to it.
            case "Mode_WinStreak":
                if (GameStateManager.Instance.IsWin)
                    data.Report(1);
                else
                    data.Reset();
                break;
        }
    }

    /// <summary>
    /// Runs with a statistic's updated value; ids not listed here produce no outside report.
    /// </summary>
    protected override void ValueChanged(StatisticsValue data)
    {
        if (data == null)
            return;

        switch (data.Id)
        {
            case "Mode_Score":
                // Needs both a "LeaderboardId" key and a win, and sends the statistic's current
                // value.
                if (data.HasKey("LeaderboardId") && GameStateManager.Instance.IsWin)
                    GamerService.ReportScore(data["LeaderboardId"], data.GetDoubleValue());
                break;

            case "Mode_WinStreak":
                if (GameStateManager.Instance.IsWin)
                {
                    // The double is truncated to an int. Only positive streaks are sent, and every
                    // row tier gets the same value, so a streak of 4 goes to all five.
                    int value = (int)data.GetDoubleValue();
			        if (value > 0)
			        {
                        GamerService.ReportProgress("row3", value);
                        GamerService.ReportProgress("row5", value);
                        GamerService.ReportProgress("row10", value);
                        GamerService.ReportProgress("row25", value);
                        GamerService.ReportProgress("row50", value);
			        }
                }
                break;

            case "Mode_MoneyEarned":
                // The leaderboard gets the player's total money, not this statistic's value.
                if (GameStateManager.Instance.IsWin && data.HasKey("LeaderboardId"))
                    GamerService.ReportScore(data["LeaderboardId"], MoneyManager.Instance.Money);
                break;

            case "System_DealsSolved":
                // Each tier id gets the same running count.
                if (GameStateManager.Instance.IsWin)
                {
                    int value = (int)data.GetDoubleValue();
                    GamerService.ReportProgress("solved10", value);
                    GamerService.ReportProgress("solved25", value);
                    GamerService.ReportProgress("solved50", value);
                    GamerService.ReportProgress("solved100", value);
                    GamerService.ReportProgress("solved250", value);
                    GamerService.ReportProgress("solved500", value);
                }
                break;

            case "System_TotalScore":
                if (GameStateManager.Instance.IsWin)
                {
                    int value = (int)data.GetDoubleValue();
                    GamerService.ReportProgress("points10", value);
                    GamerService.ReportProgress("points50", value);
                    GamerService.ReportProgress("points100", value);
                    GamerService.ReportProgress("points250", value);
                    GamerService.ReportProgress("points500", value);
                    GamerService.ReportProgress("points1000", value);
                    GamerService.ReportProgress("points5000", value);
                }
                break;

            case "System_DailySolved":
                if (GameStateManager.Instance.IsWin && GameStateManager.Instance.Challenge)
                {
                    int value = (int)data.GetDoubleValue();
                    GamerService.ReportProgress("daily50", value);
                    GamerService.ReportProgress("daily100", value);
                    GamerService.ReportProgress("daily150", value);
                    GamerService.ReportProgress("daily200", value);
                    GamerService.ReportProgress("daily250", value);
                    GamerService.ReportProgress("daily300", value);
                }
                break;

            // Unlike the other cases, this one does not require a win.
            case "System_TotalTime":
                {
                    // Total time goes to every time tier as one float value.
                    float value = (float)data.GetDoubleValue();
                    GamerService.ReportProgress("time1", value);
                    GamerService.ReportProgress("time5", value);
                    GamerService.ReportProgress("time10", value);
                    GamerService.ReportProgress("time25", value);
                    GamerService.ReportProgress("time50", value);
                    GamerService.ReportProgress("time100", value);
                    break;
                }
        }
    }
    #endregion
}
