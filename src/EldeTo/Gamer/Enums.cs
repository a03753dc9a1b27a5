/*
 * Defines the gamer service contract for leaderboards and achievements, together with string ids
 * for both. IGamerService merges the state members of IBaseService with the login members of
 * ILoginService. It adds score and progress reporting, native leaderboard and achievement screens,
 * a play start and stop pair, and play counters. The Leaderboards and Achievements classes hold
 * compile-time constants whose values equal their field names, so they can be passed straight to
 * ReportScore and ReportProgress.
 */
using System;
using EldeTo.Social;

namespace EldeTo.Gamer
{
    // Enums ---------------------------------------------------
    public delegate void UserChanged(IUserProfile profile);

    public interface IGamerService : IBaseService, ILoginService
    {
        /// <summary>
        /// Scores are sent as double whatever the game, so integer scores and times share one call;
        /// the outcome comes back as a bool through callback.
        /// </summary>
        void ReportScore(string LeaderboardId, double score, Action<bool> callback);
        /// <summary>
        /// Takes an achievement id and a float value, and reports back through a bool callback like
        /// ReportScore.
        /// </summary>
        void ReportProgress(string achievementId, float value, Action<bool> callback);
        void OpenLeaderboardUI();
        void OpenAchievementUI();
        /// <summary>
        /// PlayGame and StopGame are a parameterless pair with no callback.
        /// </summary>
        void PlayGame();
        void StopGame();
        /// <summary>
        /// The three counters are read-only ints; their names match the DaysPlayed, TimePlayed and
        /// GameStarts values of AchievementSubmissionType in EldeTo.Social.
        /// </summary>
        int DaysPlayed { get; }
        int TimePlayed { get; }
        int GameStarts { get; }
    }

    /// <summary>
    /// Variants of one game get separate ids by suffix, e.g. _Suit1/_Suit2/_Suit4, _Draw1/_Draw3 or
    /// _Easy/_Normal/_Hard, so each variant has its own board.
    /// </summary>
    public static class Leaderboards
    {
        /// <summary>
        /// Each value repeats its field name exactly; editing the string changes the id that is
        /// sent, while renaming only the field changes only code.
        /// </summary>
        public const string AcesAndKings_Easy = "AcesAndKings_Easy";
        public const string AcesAndKings_Hard = "AcesAndKings_Hard";
        public const string Easthaven = "Easthaven";
        public const string BakersGame_Suit1 = "BakersGame_Suit1";
        public const string BakersGame_Suit2 = "BakersGame_Suit2";
        public const string BakersGame_Suit4 = "BakersGame_Suit4";
        public const string EightOff_Suit1 = "EightOff_Suit1";
        public const string EightOff_Suit2 = "EightOff_Suit2";
        public const string EightOff_Suit4 = "EightOff_Suit4";
        public const string FortyThieves_Suit1 = "FortyThieves_Suit1";
        public const string FortyThieves_Suit2 = "FortyThieves_Suit2";
        public const string FortyThieves_Suit4 = "FortyThieves_Suit4";
        public const string Freecell = "Freecell";
        public const string Golf = "Golf";
        public const string Klondike_Draw1 = "Klondike_Draw1";
        public const string Klondike_Draw3 = "Klondike_Draw3";
        public const string Penguin_Suit1 = "Penguin_Suit1";
        public const string Penguin_Suit2 = "Penguin_Suit2";
        public const string Penguin_Suit4 = "Penguin_Suit4";
        public const string Pyramid = "Pyramid";
        public const string Russian_Suit1 = "Russian_Suit1";
        public const string Russian_Suit2 = "Russian_Suit2";
        public const string Russian_Suit4 = "Russian_Suit4";
        public const string Scorpion_Suit1 = "Scorpion_Suit1";
        public const string Scorpion_Suit2 = "Scorpion_Suit2";
        public const string Scorpion_Suit4 = "Scorpion_Suit4";
        public const string Spider_Suit1 = "Spider_Suit1";
        public const string Spider_Suit2 = "Spider_Suit2";
        public const string Spider_Suit4 = "Spider_Suit4";
        public const string Spiderette_Suit1 = "Spiderette_Suit1";
        public const string Spiderette_Suit2 = "Spiderette_Suit2";
        public const string Spiderette_Suit4 = "Spiderette_Suit4";
        public const string TriPeaks = "TriPeaks";
        /// <summary>
        /// Yukon has only Suit4 and Suit2 ids, unlike the three-variant suit groups above.
        /// </summary>
        public const string Yukon_Suit4 = "Yukon_Suit4";
        public const string Yukon_Suit2 = "Yukon_Suit2";
        public const string Fifteens = "Fifteens";
        public const string SpeedTest = "SpeedTest";
        public const string Blackhole = "Blackhole";
        public const string Alaska_Suit1 = "Alaska_Suit1";
        public const string Alaska_Suit2 = "Alaska_Suit2";
        public const string Alaska_Suit4 = "Alaska_Suit4";
        public const string Acme = "Acme";
        public const string Giant = "Giant";
        public const string Lucas = "Lucas";
        public const string Maria = "Maria";
        public const string BuffaloBill = "BuffaloBill";
        public const string Streets = "Streets";
        public const string Canfield = "Canfield";
        public const string Goldfield = "Goldfield";
        public const string Brigade = "Brigade";
        /// <summary>
        /// ColorSudoku uses the difficulty suffixes Easy, Normal and Hard rather than suit counts.
        /// </summary>
        public const string ColorSudoku_Easy = "ColorSudoku_Easy";
        public const string ColorSudoku_Normal = "ColorSudoku_Normal";
        public const string ColorSudoku_Hard = "ColorSudoku_Hard";
        public const string AuntMary = "AuntMary";
        public const string Diplomat = "Diplomat";
        public const string DoubleKlondike_Draw1 = "DoubleKlondike_Draw1";
        public const string DoubleKlondike_Draw3 = "DoubleKlondike_Draw3";
        public const string Wasp_Suit1 = "Wasp_Suit1";
        public const string Wasp_Suit2 = "Wasp_Suit2";
        public const string Wasp_Suit4 = "Wasp_Suit4";
    }

    /// <summary>
    /// Achievement ids form five families, solved, row, time, points and daily, each with ascending
    /// numeric suffixes, e.g. solved10 through solved500.
    /// </summary>
    public static class Achievements
    {
        public const string solved10 = "solved10";
        public const string solved25 = "solved25";
        public const string solved50 = "solved50";
        public const string solved100 = "solved100";
        public const string solved250 = "solved250";
        public const string solved500 = "solved500";
        public const string row3 = "row3";
        public const string row5 = "row5";
        public const string row10 = "row10";
        public const string row25 = "row25";
        public const string row50 = "row50";
        public const string time1 = "time1";
        public const string time5 = "time5";
        public const string time10 = "time10";
        public const string time25 = "time25";
        public const string time50 = "time50";
        public const string time100 = "time100";
        /// <summary>
        /// points is the longest family, with seven ids from points10 to points5000.
        /// </summary>
        public const string points10 = "points10";
        public const string points50 = "points50";
        public const string points100 = "points100";
        public const string points250 = "points250";
        public const string points500 = "points500";
        public const string points1000 = "points1000";
        public const string points5000 = "points5000";
        /// <summary>
        /// The daily family steps by 50, from daily50 to daily300.
        /// </summary>
        public const string daily50 = "daily50";
        public const string daily100 = "daily100";
        public const string daily150 = "daily150";
        public const string daily200 = "daily200";
        public const string daily250 = "daily250";
        public const string daily300 = "daily300";
    }
}
