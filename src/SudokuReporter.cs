/*
 * Turns the end of a Sudoku round into statistics and platform reports. Game code sets the static
 * IsWin before calling Report. The two overrides of GameStatisticsReporter work by statistic id.
 * ReportStatistics records time, score, money and counts from SudokuTimeScore, most of them only
 * on a win. ValueChanged forwards values to GamerService leaderboards and progress achievements.
 */
using CyveTix.Game.Data;
using CyveTix.Game.UI;

using EldeTo.Gamer;

using UnityEngine;


public class SudokuReporter : GameStatisticsReporter
{
    public static bool IsWin;

    public static SudokuReporter Instance { get; private set; }

    private void Awake()
    {
        GameStatisticsReporter.Current = this;

        Instance = this;
    }

    public void SetMode(string modeId)
    {
        // Only the first reporter item receives the mode id, such as "Sudoku_Hard"; other items
        // keep theirs.
        reporterItems[0].ModeId = modeId;
    }

    protected override void ReportStatistics(StatisticsValue data)
    {
        if (data != null)
        {
            switch (data.Id)
            {
                case "Mode_MoneyEarned":

                    if (IsWin && data.HasKey("Reward"))
                    {
                        // Reward must be an integer string, since int.Parse throws otherwise; the
                        // same amount is reported and added to the player's money.
                        int money = int.Parse(data["Reward"]);

                        data.Report(money);

                        MoneyManager.Instance.Money += money;
                    }

                    break;
                case "Mode_Time":

                    // Per-round time and score count only wins, while total time and the played
                    // count are recorded for every reported round.
                    if (IsWin)
                    {
                        data.Report(SudokuTimeScore.Instance.Timer.TotalSeconds);
                    }
                    break;

                case "Mode_TotalTime":

                    data.Report(SudokuTimeScore.Instance.Timer.TotalSeconds);
                    break;

                case "Mode_TotalScore":

                    if (IsWin)
                    {
                        data.Report(SudokuTimeScore.Instance.Score);
                    }
                    break;

                case "Mode_Score":

                    if (IsWin)
                    {
                        data.Report(SudokuTimeScore.Instance.Score);
                    }
                    break;

                case "Mode_SudokuPlayed":

                    // Adds 1 for each reported round, so both a win and an abort count as played.
                    data.Report(1);

                    break;

                case "Mode_SudokuSolved":

                    if (IsWin)
                    {
                        data.Report(1);
                    }

                    break;

                case "Mode_SudokuFailed":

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
                case "Mode_Score":

                    if (data.HasKey("LeaderboardId") && IsWin)
                    {
                        GamerService.ReportScore(data["LeaderboardId"], data.GetDoubleValue());
                    }
                    break;

                case "Mode_MoneyEarned":

                    if (IsWin && data.HasKey("LeaderboardId"))
                    {
                        // Sends the player's whole money balance, not this round's reward, as the
                        // leaderboard value.
                        GamerService.ReportScore(data["LeaderboardId"], MoneyManager.Instance.Money);
                    }
                    break;

                case "System_TotalScore":

                    // Gated on the card-game system's win flag rather than this class's IsWin.
                    if (CardGameSystem.GameStateManager.Instance.IsWin)
                    {
                        int value = (int)data.GetDoubleValue();

                        // The same total is sent to every points achievement.
                        GamerService.ReportProgress("points10", value);
                        GamerService.ReportProgress("points50", value);
                        GamerService.ReportProgress("points100", value);
                        GamerService.ReportProgress("points250", value);
                        GamerService.ReportProgress("points500", value);
                        GamerService.ReportProgress("points1000", value);
                        GamerService.ReportProgress("points5000", value);
                    }
                    break;

                case "System_TotalTime":

                    // Total time is cast to float and sent unchanged to each time achievement.
                    float time = (float)data.GetDoubleValue();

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
