/*
 * Checks the game catalogue and its statistics. Finished games are pushed through GameStateManager
 * and GameStatisticsReporter, and each mode's stored values are read back. Finish fills the state
 * the way a played game would, and Values reads the first four numbers of a statistic. The
 * calendar tests put MonthPanel on an inactive object and ask which challenge modes exist on a
 * day; the catalogue test also checks every mode's scene name and rules asset.
 */
using System;
using System.IO;
using System.Linq;
using CardGameSystem;
using CyveTix.Game.Data;
using EldeTo.Gamer;
using EldeTo.Services;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // The game catalogue and the statistics that the games report into it.
    public class CatalogTests : EngineTest
    {
        // Ends a game of the mode as the card games do: the state is set up, played, then won or lost and reported.
        static void Finish(string modeId, bool win, int score, int seconds, int undos)
        {
            GameStateManager state = GameStateManager.Instance;
            state.GameId = modeId;
            state.Reset();
            state.SetupScores();
            // Points are added onto what SetupScores leaves, and the win's time bonus comes on
            // top. 500 at 300 s ends as 530 and 800 at 200 s as 845, a bonus of 9000 divided by
            // the seconds.
            state.Scores += score;
            state.GameTime = TimeSpan.FromSeconds(seconds);
            state.UndoCount = undos;
            if (win)
            {
                state.ReportWin();
            }
            else
            {
                state.ReportLost();
            }
            GameStatisticsReporter.Report();
        }

        // Lifetime, last, best and worst of a mode's statistic.
        static double[] Values(string modeId, string id)
        {
            return GameSystem.GetModeWithId(modeId).GetStatisticsValueData(id).Values.Take(4).ToArray();
        }

        [Fact]
        public void FinishedGame_ReachesTheModesCountBestAndLast_ThroughTheReporter_AndIsKept()
        {
            // The reporter object is created before Finish, which reports the game through it.
            new GameObject("Reporter", typeof(SolitaireReporter));
            // LocalGamerService writes what it sends to the console; the console is captured in
            // log so the leaderboard and achievement calls can be checked.
            GamerService.InitServices(new GameObject("Services", typeof(LocalGamerService)));
            GamerService.SelectService(0);
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // 500 points and the time bonus of 9000 points over 300 seconds.
                Finish("Klondike_Draw1", true, 500, 300, 2);
            }
            finally
            {
                // The console and gamer services are restored even if Finish throws, so no later
                // output lands in this log.
                Console.SetOut(console);
                GamerService.Services = null;
                GamerService.SelectService(0);
            }

            Assert.Equal(1, Values("Klondike_Draw1", "Mode_DealsPlayed")[0]);
            Assert.Equal(new double[] { 530, 530, 530, 530 }, Values("Klondike_Draw1", "Mode_Score"));
            Assert.Equal(2, Values("Klondike_Draw1", "Mode_UndosUsed")[0]);
            // The changed values went on to the leaderboard and, through the totals over all games, to the achievements.
            Assert.Contains("leaderboardId: Klondike_Draw1 score: 530", log.ToString());
            Assert.Contains("achievementId: solved10 value: 1", log.ToString());

            // The values are still there after an engine reset, so they were stored and not only
            // held in memory.
            EngineLoop.Reset();
            Assert.Equal(1, Values("Klondike_Draw1", "Mode_DealsSolved")[0]);
            Assert.Equal(530, Values("Klondike_Draw1", "Mode_Score")[2]);
            // The other mode of the same game is untouched.
            Assert.Equal(0, Values("Klondike_Draw3", "Mode_DealsPlayed")[0]);
        }

        [Fact]
        public void Reports_KeepBestWorstAndLastByEachSort_AndTheTotalsSumTheModes()
        {
            new GameObject("Reporter", typeof(SolitaireReporter));
            Finish("Klondike_Draw1", true, 500, 300, 2);
            Finish("Klondike_Draw1", true, 800, 200, 1);
            Finish("Klondike_Draw1", false, 100, 100, 0);

            // Higher is better for the score, lower for the time; a lost game leaves both.
            Assert.Equal(new double[] { 845, 845, 845, 530 }, Values("Klondike_Draw1", "Mode_Score"));
            // A time's "last" is the one before the latest.
            Assert.Equal(new double[] { 200, 300, 200, 300 }, Values("Klondike_Draw1", "Mode_Time"));
            // Additive values sum the lifetime and keep the latest game.
            Assert.Equal(new double[] { 3, 1, 1, 1 }, Values("Klondike_Draw1", "Mode_DealsPlayed"));
            // The total score sums the two wins, 530 + 845 = 1375; the total time sums all three
            // games, 300 + 200 + 100 = 600.
            Assert.Equal(new double[] { 1375, 845, 845, 845 }, Values("Klondike_Draw1", "Mode_TotalScore"));
            Assert.Equal(new double[] { 600, 500, 100, 100 }, Values("Klondike_Draw1", "Mode_TotalTime"));
            // A lost game ends the win streak.
            Assert.Equal(new double[] { 0, 0, 0, 0 }, Values("Klondike_Draw1", "Mode_WinStreak"));

            Finish("Klondike_Draw3", false, 0, 50, 0);
            Finish("Spider_Suit1", true, 0, 40, 0);
            // Klondike's game total adds the Draw 3 game's 50 s to Draw 1's 600 s: 650.
            Assert.Equal(650, GameSystem.GetGameWithName("Klondike").GetStatisticsValueData("Mode_TotalTime").GetDoubleValue());
            // Over all games, 650 + 40 = 690 s shows as 0:11:30. Three deals were solved: two
            // Klondike wins and the Spider win.
            Assert.Equal("0:11:30", GameSystem.GetStatisticsValueData("System_TotalTime").ToValue());
            Assert.Equal(3, GameSystem.GetStatisticsValueData("System_DealsSolved").GetDoubleValue());
        }

        [Fact]
        public void Catalogue_AnswersTheSelectMenuAndTheCalendar()
        {
            var solitaire = GameSystem.GetGamesWithType("Solitaire").Select(g => g.Name).ToList();
            // 15 solitaire games; Pyramid is of another type.
            Assert.Equal(15, solitaire.Count);
            Assert.Contains("Penguin", solitaire);
            Assert.DoesNotContain("Pyramid", solitaire);
            Assert.Equal(new[] { "Draw 1", "Draw 3" }, GameSystem.GetGameWithName("Klondike").GetModeNames());
            GameMode spider = GameSystem.GetModeWithId("Spider_Suit2");
            Assert.Equal("Spider", spider.Game.Name);
            Assert.Equal(10, spider.ToInt("Reward"));
            // A mode id that is not in the catalogue gives null.
            Assert.Null(GameSystem.GetModeWithId("Spider_Suit3"));

            // The calendar draws from the modes installed by the day, in challenge id order.
            var month = new GameObject("Month");
            // The object is inactive, so MonthPanel's own startup does not run; only its lookup is
            // used.
            month.SetActive(false);
            MonthPanel calendar = month.AddComponent<MonthPanel>();
            // A day before any mode's install date has no challenges.
            Assert.Empty(calendar.GetChallengeGamesForDate(new DateTime(2009, 12, 31)));
            GameMode[] challenges = calendar.GetChallengeGamesForDate(new DateTime(2010, 1, 1));
            // From the first day on, 40 modes in challenge id order, 1 to 40.
            Assert.Equal(Enumerable.Range(1, 40), challenges.Select(m => m.ToInt("ChallengeId")));
            Assert.Equal("Klondike_Draw1", challenges[0].Id);

            // Each mode starts a scene of its own or its game's, and its rules load.
            foreach (GameMode mode in GameSystem.FindModes(m => true))
            {
                // A mode with its own Scene key uses "CGS_" plus its full id. Otherwise the game's
                // scene is "CGS_" plus the part of the id before '_', so Spider_Suit2 gives
                // CGS_Spider.
                string scene = mode.HasKey("Scene") ? mode["Scene"] : mode.Game["Scene"];
                Assert.Equal("CGS_" + (mode.HasKey("Scene") ? mode.Id : mode.Id.Split('_')[0]), scene);
                Assert.NotNull(Resources.Load<TextAsset>(mode["Rules"]));
            }
            // The Draw 3 rules fill the dialog with 8 rows, the first titled Klondike.
            RulesDialog.Show("Klondike", GameSystem.GetModeWithId("Klondike_Draw3")["Rules"], new[] { "CLOSE" }, null);
            Transform content = Object.FindObjectOfType<RulesDialog>().ContentPanel;
            Assert.Equal(8, content.childCount);
            Assert.Equal("Klondike", content.GetChild(0).GetComponent<UIText>().text);
        }

        [Fact]
        public void Calendar_LeavesOutDisabledModesAndModesInstalledAfterTheDay()
        {
            GameSystem.GetModeWithId("Klondike_Draw3").Enabled = false;
            // Draw 3 is disabled and Canfield's install date is moved later, so both drop out on
            // the day before: 40 - 2 = 38.
            GameSystem.GetModeWithId("Canfield").Keys.Single(k => k.Key == "ChallengeInstallDate").Value = "2020-03-01";
            var month = new GameObject("Month");
            month.SetActive(false);
            MonthPanel calendar = month.AddComponent<MonthPanel>();

            // An hour before midnight still counts as the day before, so Canfield stays out; on
            // its install day it is listed.
            var ids = calendar.GetChallengeGamesForDate(new DateTime(2020, 2, 29, 23, 0, 0)).Select(m => m.Id).ToList();
            Assert.Equal(38, ids.Count);
            Assert.DoesNotContain("Klondike_Draw3", ids);
            Assert.DoesNotContain("Canfield", ids);
            Assert.Contains("Canfield", calendar.GetChallengeGamesForDate(new DateTime(2020, 3, 1)).Select(m => m.Id));
        }

        [Fact]
        public void GameInfo_OfTheMainMenu_ShowsTheStoresInfoText()
        {
            var menu = new GameObject("MainMenu");
            menu.SetActive(false);
            // The menu object is inactive, so only HelpInfo runs; it opens a RulesDialog with 5
            // rows.
            menu.AddComponent<MainScene2>().HelpInfo();
            Transform content = Object.FindObjectOfType<RulesDialog>().ContentPanel;
            Assert.Equal(5, content.childCount);
        }
}
}
