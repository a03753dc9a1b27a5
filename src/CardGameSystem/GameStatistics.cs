/*
 * Holds one set of play statistics as counters, streaks and best, worst and total records. Win and
 * Lost update these values. Getters keyed by string ids return them and derive averages and a win
 * percentage. The values convert to and from a flat JSON object keyed by field name, with times
 * stored as whole seconds. Zero means no record yet for the best and worst entries.
 */
using System;

using UnityEngine;

namespace CardGameSystem
{
  public class GameStatistics
  {
    public int GameCount;
    public int Solved;

    public int WinStreak;
    public int BestWinStreak;

    public int TotalLost;
    public int LostStreak;
    public int WorstLostStreak;

    public TimeSpan BestGameTime;
    public TimeSpan WorstGameTime;
    public TimeSpan TotalGameTime;

    public int BestMoves;
    public int WorstMoves;
    public int TotalMoves;

    public int BestScore;
    public int WorstScore;
    public int TotalScore;

    public int TotalUndo;

    /// <summary>
    /// The seventeen stored statistic names, in field order; they match the JSON keys that
    /// ToJsonString writes.
    /// </summary>
    public static readonly string[] Options =
    {
        "GameCount",
        "Solved",
        "WinStreak",
        "BestWinStreak",
        "TotalLost",
        "LostStreak",
        "WorstLostStreak",
        "BestGameTime",
        "WorstGameTime",
        "TotalGameTime",
        "BestMoves",
        "WorstMoves",
        "TotalMoves",
        "BestScore",
        "WorstScore",
        "TotalScore",
        "TotalUndo"
    };

    public GameStatistics()
    {

    }

    public string ToJsonString()
    {
      JSON json = new JSON();

      json["GameCount"] = GameCount;
      json["Solved"] = Solved;

      json["WinStreak"] = WinStreak;
      json["BestWinStreak"] = BestWinStreak;

      json["TotalLost"] = TotalLost;
      json["LostStreak"] = LostStreak;
      json["WorstLostStreak"] = WorstLostStreak;

      // Truncated to whole seconds: 90.7 seconds is saved as 90.
      json["BestGameTime"] = (int) BestGameTime.TotalSeconds;
      json["WorstGameTime"] = (int) WorstGameTime.TotalSeconds;
      json["TotalGameTime"] = (int) TotalGameTime.TotalSeconds;

      json["BestMoves"] = BestMoves;
      json["WorstMoves"] = WorstMoves;
      json["TotalMoves"] = TotalMoves;

      json["BestScore"] = BestScore;
      json["WorstScore"] = WorstScore;
      json["TotalScore"] = TotalScore;

      json["TotalUndo"] = TotalUndo;

      return json.serialized;
    }

    public void Reset()
    {
      GameCount = 0;
      Solved = 0;

      WinStreak = 0;
      BestWinStreak = 0;

      TotalLost = 0;
      LostStreak = 0;
      WorstLostStreak = 0;

      BestGameTime = TimeSpan.Zero;
      WorstGameTime = TimeSpan.Zero;
      TotalGameTime = TimeSpan.Zero;

      BestMoves = 0;
      WorstMoves = 0;
      TotalMoves = 0;

      BestScore = 0;
      WorstScore = 0;
      TotalScore = 0;

      TotalUndo = 0;
    }

    public void FromJsonString(string JsonString)
    {
      JSON json = new JSON(JsonString);

      // All values are parsed into locals first and assigned afterwards. Any missing key reads as
      // 0 or TimeSpan.Zero.
      var gameCount = json.HasField("GameCount") ? json.ToInt("GameCount") : 0;
      var solved = json.HasField("Solved") ? json.ToInt("Solved") : 0;

      var winStreak = json.HasField("WinStreak") ? json.ToInt("WinStreak") : 0;
      var bestWinStreak = json.HasField("BestWinStreak") ? json.ToInt("BestWinStreak") : 0;

      var lost = json.HasField("TotalLost") ? json.ToInt("TotalLost") : 0;
      var lostStreak = json.HasField("LostStreak") ? json.ToInt("LostStreak") : 0;
      var worstLostStreak = json.HasField("WorstLostStreak") ? json.ToInt("WorstLostStreak") : 0;

      var bestGameTime = json.HasField("BestGameTime") ? TimeSpan.FromSeconds(json.ToInt("BestGameTime")) : TimeSpan.Zero;
      var worstGameTime = json.HasField("WorstGameTime") ? TimeSpan.FromSeconds(json.ToInt("WorstGameTime")) : TimeSpan.Zero;
      var totalGameTime = json.HasField("TotalGameTime") ? TimeSpan.FromSeconds(json.ToInt("TotalGameTime")) : TimeSpan.Zero;

      var bestMoves = json.HasField("BestMoves") ? json.ToInt("BestMoves") : 0;
      var worstMoves = json.HasField("WorstMoves") ? json.ToInt("WorstMoves") : 0;
      var totalMoves = json.HasField("TotalMoves") ? json.ToInt("TotalMoves") : 0;

      var bestScore = json.HasField("BestScore") ? json.ToInt("BestScore") : 0;
      var worstScore = json.HasField("WorstScore") ? json.ToInt("WorstScore") : 0;
      var totalScore = json.HasField("TotalScore") ? json.ToInt("TotalScore") : 0;

      var totalUndo = json.HasField("TotalUndo") ? json.ToInt("TotalUndo") : 0;

      GameCount = gameCount;
      Solved = solved;
      WinStreak = winStreak;
      BestWinStreak = bestWinStreak;
      TotalLost = lost;
      LostStreak = lostStreak;
      WorstLostStreak = worstLostStreak;
      BestGameTime = bestGameTime;
      WorstGameTime = worstGameTime;
      TotalGameTime = totalGameTime;
      BestMoves = bestMoves;
      WorstMoves = worstMoves;
      TotalMoves = totalMoves;
      BestScore = bestScore;
      WorstScore = worstScore;
      TotalScore = totalScore;
      TotalUndo = totalUndo;
    }

    public string GetString(string id)
    {
      switch (id)
      {
        // Truncates: 2 solved out of 3 games is 66.67, shown as "66 %". Unknown ids return an
        // empty string.
        case "WinPercentage": return GameCount > 0 ? ((int)(100.0f * Solved / GameCount)).ToString() + " %" : "0 %";
      }

      return string.Empty;
    }

    public int GetInteger(string id)
    {
      switch (id)
      {
        case "GameCount": return GameCount;

        case "Solved": return Solved;
        // Derived from GameCount and Solved, not read from the TotalLost counter.
        case "Lost": return GameCount - Solved;

        case "WinStreak": return WinStreak;
        case "BestWinStreak": return BestWinStreak;

        case "TotalLost": return TotalLost;
        case "LostStreak": return LostStreak;
        case "WorstLostStreak": return WorstLostStreak;

        case "BestScore": return BestScore;
        case "WorstScore": return WorstScore;
        case "TotalScore": return TotalScore;
        // Averages divide by Solved using integer division: a TotalScore of 1000 over 3 solved
        // games gives 333.
        case "AverageScore": return Solved > 0 ? TotalScore / Solved : 0;

        case "BestMoves": return BestMoves;
        case "WorstMoves": return WorstMoves;
        case "TotalMoves": return TotalMoves;
        case "AverageMoves": return Solved > 0 ? TotalMoves / Solved : 0;

        case "TotalUndo": return TotalUndo;
        case "AverageUndo": return Solved > 0 ? TotalUndo / Solved : 0;

        case "WinPercentage": return GameCount > 0 ? (int)(100.0f * Solved / GameCount) : 0;

        default: return 0;
      }
    }

    public TimeSpan GetTime(string id)
    {
      switch (id)
      {
        case "BestGameTime": return BestGameTime;
        case "WorstGameTime": return WorstGameTime;
        case "TotalGameTime": return TotalGameTime;
        // Divides the whole TotalGameTime, which Lost also adds to, by Solved.
        case "AverageGameTime": return Solved > 0 ? TimeSpan.FromSeconds(TotalGameTime.TotalSeconds / Solved) : TimeSpan.Zero;

      }

      return TimeSpan.Zero;
    }

    /// <summary>
    /// Report to statistics data when game is won
    /// </summary>
    /// <param name="time">Time used for the game</param>
    /// <param name="score">Score of the game</param>
    /// <param name="moves">Moves made in the game</param>
    /// <param name="undos">Undos used in the game</param>
    public void Win(TimeSpan time, int score, int moves, int undos)
    {
      Debug.Log("GameStatistics.Win() - Time: " + time.ToString() + " Score: " + score + " Moves: " + moves);
      GameCount++;
      Solved++;
      LostStreak = 0;

      // Zero means no record yet, so the first win sets both the best and the worst time.
      if (BestGameTime == TimeSpan.Zero || BestGameTime > time)
        BestGameTime = time;
      if (WorstGameTime == TimeSpan.Zero || WorstGameTime < time)
        WorstGameTime = time;

      TotalGameTime += time;

      // A higher score counts as better. Because 0 means unset, a stored worst score of 0 is
      // replaced by the next win's score.
      if (BestScore == 0 || BestScore < score)
        BestScore = score;

      if (WorstScore == 0 || WorstScore > score)
        WorstScore = score;

      TotalScore += score;

      WinStreak++;
      if (WinStreak > BestWinStreak)
        BestWinStreak = WinStreak;

      // Fewer moves counts as better; 0 again means unset.
      if (BestMoves == 0 || BestMoves > moves)
        BestMoves = moves;

      if (WorstMoves == 0 || WorstMoves < moves)
        WorstMoves = moves;

      TotalMoves += moves;

      TotalUndo += undos;
    }

    public void Lost(TimeSpan time)
    {
      Debug.Log("GameStatistics.Lost() - Time: " + time.ToString());
      GameCount++;
      TotalLost++;

      TotalGameTime += time;

      // A loss ends the win streak but leaves BestWinStreak unchanged, just as Win clears
      // LostStreak.
      WinStreak = 0;
      LostStreak++;
      if (LostStreak > WorstLostStreak)
        WorstLostStreak = LostStreak;
    }

  }
}
