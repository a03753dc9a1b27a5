/*
 * Keeps a list of GameStatistics records in one shared instance, created on first access. The
 * records are stored in EconomyService user data in fixed-size groups, each under a GameStatsG key
 * followed by the group number. Setup must run first, because it sets the list size and the group
 * count that every load and save uses. A win, loss or reset changes one record, and then all
 * groups are written and saved.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using EldeTo.Economy;
using CyveTix;

namespace CardGameSystem
{
  public class GameStatisticsManager
  {
    // GameStatisticsManager singleton instance variable
    private static GameStatisticsManager instance = null;

    // Instance function to return singleton instance
    public static GameStatisticsManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new GameStatisticsManager();
        }
        return instance;
      }
    }

    private List<GameStatistics> statistics = new List<GameStatistics>();
    private int Groups;
    private int GroupSize;

    public GameStatisticsManager()
    {
    }

    public void Setup(int groupSize, int size)
    {
      // Groups is the size divided by groupSize, rounded up, and the list is padded to whole
      // groups: groupSize 4 and size 10 give 3 groups and 12 records. A groupSize of 0 gives 1
      // group holding 0 records.
      Groups = groupSize > 0 ? size / groupSize : 0;
      GroupSize = groupSize;
      if (GroupSize * Groups < size)
        Groups++;

      statistics.Clear();
      for (int i = 0; i < Groups * GroupSize; i++)
        statistics.Add(new GameStatistics());
    }

    public GameStatistics Get(int index)
    {
      // An index at or past the end gives null, which SetWin, SetLost and Reset ignore.
      return index < statistics.Count ? statistics[index] : null;
    }

    private string GetGroup(int index, int count)
    {
      // The count is cut to the records that remain, and each record is stored as its own JSON
      // string inside the Statistics array.
      int available = statistics.Count - index;
      if (count > available)
        count = available;

      var list = new List<string>();
      for (int i = index; i < (index + count); i++)
      {
        var statistic = Get(i);
        list.Add(statistic.ToJsonString());
      }
      var json = new JSON();
      json["Statistics"] = list;
      return json.serialized;
    }

    private void SetGroup(int index, int count, string JsonString)
    {
      Debug.Log("GameStatistics.SetGroup() index: " + index + " count: " + count + " json: " + JsonString);

      JSON json = new JSON(JsonString);
      if (json.HasField("Statistics"))
      {
        var value = json.ToArray<string>("Statistics");
        for (int i = 0; i < value.Length; i++)
        {
          // Stored entries beyond the end of the list are skipped.
          if ((index + i) < statistics.Count)
          {
            var statistic = statistics[index + i];
            statistic.FromJsonString(value[i]);
          }
        }
      }
    }

    public void SaveUserData(System.Action<bool> resultCallback = null)
    {
      Debug.Log("GameStatisticsManager.SaveUserData()");
      EconomyService.SaveUserData(success => resultCallback?.Invoke(success));
    }

    public void LoadUserData(System.Action<bool> resultCallback = null)
    {
      Debug.Log("GameStatisticsManager.LoadUserData()");
      EconomyService.LoadUserData(success =>
      {
        if(success)
        {
          for (int i = 0; i < Groups; i++)
          {
            // Groups are applied only after the remote load succeeds. A group with an empty value
            // keeps its current records, and the result is then saved.
            var value = EconomyService.GetUserDataString("GameStatsG" + i.ToString(), string.Empty);
            Debug.Log("GameStatisticsManager.LoadUserData() value: " + value);

            if (!string.IsNullOrEmpty(value))
              SetGroup(i * GroupSize, GroupSize, value);
          }
          EconomyService.Save();
        }
     
        resultCallback?.Invoke(success);
      }
      );
    }

    public void SaveData()
    {
      Debug.Log("GameStatisticsManager.SaveData()");
      for (int i = 0; i < Groups; i++)
      {
        EconomyService.SetUserData("GameStatsG" + i.ToString(), GetGroup(i * GroupSize, GroupSize));
      }
      EconomyService.Save();
    }

    public void LoadData()
    {
      Debug.Log("GameStatisticsManager.LoadData()");
      for (int i = 0; i < Groups; i++)
      {
        var value = EconomyService.GetUserDataString("GameStatsG" + i.ToString(), string.Empty);
        if (!string.IsNullOrEmpty(value))
        {
          SetGroup(i * GroupSize, GroupSize, value);
        }
        else
        {
          // A group with no stored value is written from the current records, so its key exists
          // afterwards.
          EconomyService.SetUserData("GameStatsG" + i.ToString(), GetGroup(i * GroupSize, GroupSize));
          EconomyService.Save();
        }
      }

      // All groups are then written again and saved, including the ones just read.
      SaveData();
    }

    public void SetWin(int index, TimeSpan time, int score, int moves, int undos)
    {
      Debug.Log("GameStatisticsManager.SetWin() - index: " + index);
      GameStatistics statistic = Get(index);
      if (statistic != null)
      {
        statistic.Win(time, score, moves, undos);
        // Each change is saved at once, and every group is rewritten.
        SaveData();
      }
    }

    public void SetLost(int index, TimeSpan time)
    {
      Debug.Log("GameStatisticsManager.SetLost() - index: " + index);
      GameStatistics statistic = Get(index);
      if (statistic != null)
      {
        statistic.Lost(time);
        SaveData();
      }
    }

    public void Reset(int index)
    {
      GameStatistics statistic = Get(index);
      if (statistic != null)
      {
        statistic.Reset();
        SaveData();
      }
    }
  }
}
