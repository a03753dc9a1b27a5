/*
 * Connects the marble game to the statistics and gamer services. On Awake it registers itself as
 * the current statistics reporter and as Instance. It then answers each statistic by its Id, using
 * MarbleTable's static isWin flag, the player's money and GameStateManager's game time. When a
 * value changes, it forwards money to a leaderboard and total time to six progress ids.
 * MarbleTable calls SetMode with each chosen level's id, and it sets isWin just before calling the
 * static Report.
 */
using EldeTo.Game;
using UnityEngine;
using CardGameSystem;
using EldeTo.Gamer;

public class MarbleReporter : CyveTix.Game.Data.GameStatisticsReporter
{
    public static MarbleReporter Instance { get; private set; }
    private void Awake()
    {
        // Both the base class's Current slot and Instance point at this object, so a later
        // reporter's Awake would replace both.
        CyveTix.Game.Data.GameStatisticsReporter.Current = this;
        MarbleReporter.Instance = this;
    }

    public void SetMode(string modeId)
    {
        // Only the first entry of reporterItems receives the mode id.
        reporterItems[0].ModeId = modeId;
    }

    protected override void ReportStatistics(CyveTix.Game.Data.StatisticsValue data)
    {
        if (data != null)
        {
            switch (data.Id)
            {
                case "Mode_MoneyEarned":
                    // Earnings count only on a win and only when the statistic carries a Reward
                    // key. The same amount is reported and added to the player's money. int.Parse
                    // throws if the Reward text is not an integer.
                    if (MarbleTable.isWin && data.HasKey("Reward"))
                    {
                        int amount = int.Parse(data["Reward"]);
                        data.Report((long)amount);
                        MoneyManager.Instance.Money += amount;
                    }
                    break;

                case "Mode_MoneyUsed":
                    break;

                case "Mode_MarblePlayed":
                    data.Report(1L);
                    break;

                case "Mode_MarbleSolved":
                    if (MarbleTable.isWin)
                    {
                        data.Report(1L);
                    }
                    break;

                case "Mode_TotalTime":
                    data.Report(GameStateManager.Instance.GameTime);
                    break;
            }
        }
    }

    protected override void ValueChanged(CyveTix.Game.Data.StatisticsValue data)
    {
        if (data != null)
        {
            switch (data.Id)
            {
                case "Mode_MoneyEarned":
                    // The leaderboard receives the player's whole money total, not just this
                    // game's reward.
                    if (data.HasKey("LeaderboardId") && MarbleTable.isWin)
                    {
                        GamerService.ReportScore(data["LeaderboardId"], MoneyManager.Instance.Money, null);
                    }
                    break;

                case "System_TotalTime":
                    {
                        // The double value is narrowed to float, and that same time is sent to all
                        // six progress ids.
                        float time = (float)data.GetDoubleValue();
                        GamerService.ReportProgress("time1", time, null);
                        GamerService.ReportProgress("time5", time, null);
                        GamerService.ReportProgress("time10", time, null);
                        GamerService.ReportProgress("time25", time, null);
                        GamerService.ReportProgress("time50", time, null);
                        GamerService.ReportProgress("time100", time, null);
                    }
                    break;

                default:
                    break;
            }
        }
    }

}
