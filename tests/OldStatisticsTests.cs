using System.IO;
using CyveTix.Game.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OldStatisticsTests : EngineTest
    {
        // Writes a "B" file of the old game with one mode, in the layout OldStatisticData.LoadB reads.
        void WriteOldFile(int gameId, string modeName)
        {
            using (var writer = new BinaryWriter(File.Create(Path.Combine(dataPath, "GameStatisticB" + gameId + ".dat"))))
            {
                writer.Write(1);
                writer.Write((byte)modeName.Length);
                writer.Write(System.Text.Encoding.ASCII.GetBytes(modeName));
                foreach (int v in new[] { 900, 100, 500 }) writer.Write(v);              // best, worst, last scores
                foreach (double v in new[] { 60.0, 600.0, 120.0 }) writer.Write(v);      // best, worst, last time
                foreach (int v in new[] { 80, 200, 90, 4000 }) writer.Write(v);          // moves, total scores
                writer.Write(3600.0);                                                     // total time
                foreach (int v in new[] { 700, 12, 7, 2, 5, 30, 45 }) writer.Write(v);   // total moves, played, won, streak, best streak, spent, earned
            }
        }

        [Fact]
        public void ConvertImportsAnOldStatisticsFileIntoTheModes()
        {
            WriteOldFile(0, "Draw 1");

            OldStatistics.Convert();

            GameMode mode = GameSystem.GetModeWithId("Klondike_Draw1");
            Assert.Equal(12, mode.GetStatisticsValueData("Mode_DealsPlayed").Values[0]);
            Assert.Equal(7, mode.GetStatisticsValueData("Mode_DealsSolved").Values[0]);
            Assert.Equal(new double[] { 500, 500, 900, 100 }, mode.GetStatisticsValueData("Mode_Score").Values[..4]);
            Assert.Equal(45, mode.GetStatisticsValueData("Mode_MoneyEarned").Values[0]);
            Assert.Equal(0, GameSystem.GetModeWithId("Klondike_Draw3").GetStatisticsValueData("Mode_DealsPlayed").Values[0]);
            Assert.True(GameSystem.GetModeWithId("Klondike_Draw1").Game.HasStatistics());
        }
    }
}
