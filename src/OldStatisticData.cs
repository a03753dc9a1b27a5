/*
 * Holds statistics read from a legacy binary layout. Load reads sixteen values in a fixed order:
 * three int scores, three double times, three int move counts, the int total score, the double
 * total time, then five ints. That is twelve 4-byte ints and four 8-byte doubles, 80 bytes in all.
 * LoadB reads the same block and then two more ints, 88 bytes in all. DebugInfo logs every field.
 */
using System.IO;
using UnityEngine;

public class OldStatisticData
{
    #pragma warning disable 0169 // Disable not-used warnings.

    public int    bestScores;
    public int    worstScores;
    public int    lastScores;
    public double bestTime;
    public double worstTime;
    public double lastTime;
    public int    bestMoves;
    public int    worstMoves;
    public int    lastMoves;
    public int    totalScores;
    public double totalTime;
    public int    totalMoves;
    public int    gamesPlayed;
    public int    gamesWon;
    public int    winStreak;
    public int    bestWinStreak;
    public int    moneySpend;
    public int    moneyEarned;

    #pragma warning restore 0169 // Enable not-used warnings.

    /// <summary>
    /// Object initializer assignments run in the order written, so this order must match the stream
    /// exactly. A stream shorter than 80 bytes makes BinaryReader throw EndOfStreamException.
    /// </summary>
    public static OldStatisticData Load(BinaryReader reader)
    {
        // Read data
        return new OldStatisticData()
        {
            bestScores    = reader.ReadInt32(),
            worstScores   = reader.ReadInt32(),
            lastScores    = reader.ReadInt32(),
            bestTime      = reader.ReadDouble(),
            worstTime     = reader.ReadDouble(),
            lastTime      = reader.ReadDouble(),
            bestMoves     = reader.ReadInt32(),
            worstMoves    = reader.ReadInt32(),
            lastMoves     = reader.ReadInt32(),
            totalScores   = reader.ReadInt32(),
            totalTime     = reader.ReadDouble(),
            totalMoves    = reader.ReadInt32(),
            gamesPlayed   = reader.ReadInt32(),
            gamesWon      = reader.ReadInt32(),
            winStreak     = reader.ReadInt32(),
            bestWinStreak = reader.ReadInt32()
        };
    }

    /// <summary>
    /// LoadB reads the money spent before the money earned, right after the 80-byte base block.
    /// </summary>
    public static OldStatisticData LoadB(BinaryReader reader)
    {
        // Read data
        var data = Load(reader);

        data.moneySpend = reader.ReadInt32();
        data.moneyEarned = reader.ReadInt32();

        return data;
    }

    /// <summary>
    /// Money earned is logged before money spent, which is the reverse of the field and read order.
    /// </summary>
    public void DebugInfo()
    {
        Debug.Log("Best Scores: "       + bestScores);
        Debug.Log("Worst Scores: "      + worstScores);
        Debug.Log("Last Scores: "       + lastScores);
        Debug.Log("Best Time: "         + bestTime);
        Debug.Log("Worst Time: "        + worstTime);
        Debug.Log("Last Time: "         + lastTime);
        Debug.Log("Best Moves: "        + bestMoves);
        Debug.Log("Worst Moves: "       + worstMoves);
        Debug.Log("Last Moves: "        + lastMoves);
        Debug.Log("Total Scores: "      + totalScores);
        Debug.Log("Total Time: "        + totalTime);
        Debug.Log("Total Moves: "       + totalMoves);
        Debug.Log("Games Played: "      + gamesPlayed);
        Debug.Log("Games Won: "         + gamesWon);
        Debug.Log("Win Streak: "        + winStreak);
        Debug.Log("Best Win Streak: "   + bestWinStreak);
        Debug.Log("Money Earned: "      + moneyEarned);
        Debug.Log("Money Spend: "       + moneySpend);
    }
}
