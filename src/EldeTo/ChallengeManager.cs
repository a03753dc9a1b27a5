/*
 * Tracks which daily challenges the player has completed, storing each day as one bit in
 * EconomyService. A date maps to one of four ten-year buckets starting at StartYear, each with its
 * own key in DailyDataKeys, and to a bit index equal to the number of whole days since that
 * bucket's January 1. Setup must run before any lookup: while StartYear is 0, IsValidDate returns
 * false and the key and index lookups give null and -1. Complete, InComplete and HasCompleted
 * resolve key and index the same way, so a bit set by one is read back by the others.
 */
using System;
using UnityEngine;
using EldeTo.Economy;

namespace EldeTo
{
public class ChallengeManager
{
    /// <summary>
    /// Entry i serves the decade starting at StartYear + i*10, so these names match their years
    /// only when StartYear is 2010.
    /// </summary>
    public string[] DailyDataKeys = { "GCDaily2010to2020", "GCDaily2020to2030", "GCDaily2030to2040", "GCDaily2040to2050" };

    private static ChallengeManager instance = null;
    /// <summary>
    /// Created lazily on first access without calling Setup, so StartYear stays 0 until the caller
    /// runs it.
    /// </summary>
    public static ChallengeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChallengeManager();
            }
            return instance;
        }
    }

    public int StartYear { get; private set; }
    public int HowManyYears { get; private set; }

    public void Setup(int startYear, int howManyYears)
    {
        StartYear = startYear;
        HowManyYears = howManyYears;
    }

    public bool IsValidDate(DateTime date)
    {
        if (StartYear != 0)
        {
            DateTime startDate = new DateTime(StartYear, 1, 1);
            DateTime endDate = new DateTime(StartYear + HowManyYears, 1, 1);
            // Both ends are inclusive, so January 1 of StartYear + HowManyYears still counts as
            // valid.
            return (date >= startDate && date <= endDate);
        }
        return false;
    }
    
    private bool DateOnYears(DateTime date, int s, int e)
    {
        // The start is inclusive and the end exclusive, so two adjacent decades never both claim a
        // date.
        return date >= new DateTime(s,1,1) && date < new DateTime(e,1,1);
    }

    private int DateToIndexMulti(DateTime date)
    {
        if (StartYear != 0)
        {
            for (int i = 0; i < 4; i++)
            {
                int s = StartYear + i * 10;
                int e = s + 10;
                if (DateOnYears(date, s, e))
                {
                    DateTime startDate = new DateTime(s, 1, 1);
                    DateTime endDate = new DateTime(e, 1, 1);
                    // Example with StartYear 2010: 2023-03-05 lands in bucket 1 (2020 to 2030),
                    // and 1096 days for 2020–2022 plus 63 into 2023 gives index 1159; the floor
                    // drops the time of day.
                    int index = Mathf.FloorToInt((float)(date - startDate).TotalDays);
                    int how = Mathf.FloorToInt((float)(endDate - startDate).TotalDays);
                    return (index >= 0 && index <= how) ? index : -1;
                }
            }
        }
        return -1;
    }
    
    private string GetDailyKeyMulti(DateTime date)
    {
        if (StartYear != 0)
        {
            for (int i = 0; i < 4; i++)
            {
                int s = StartYear + i * 10;
                int e = s + 10;
                if (DateOnYears(date, s, e))
                {
                    // Bucket i here lines up with the same i in DateToIndexMulti, so the key and
                    // the bit index always refer to one decade.
                    return DailyDataKeys[i];
                }
            }
        }
        return null;
    }
    
    private string GetDailyKeySingle(DateTime date)
    {
        return "GCDaily2010to2020";
    }
    
    private string GetDailyKey(DateTime date)
    { 
        string key = GetDailyKeyMulti(date);
        return key;
    }

    private int DateToIndexSingle(DateTime date)
    {
        DateTime startDate = new DateTime(StartYear, 1, 1);
        DateTime endDate = new DateTime(StartYear + HowManyYears, 1, 1);
        int index = Mathf.FloorToInt((float)(date - startDate).TotalDays);
        int how = Mathf.FloorToInt((float)(endDate - startDate).TotalDays);
        return (index >= 0 && index <= how*366) ? index : -1;
    }

    private int DateToIndex(DateTime date)
    {
        int index = DateToIndexMulti(date);
        return index;
    }
    
    public static DateTime SelectedDate
    {
        get
        {
            if (PlayerPrefs.HasKey("DChallengeSelectedDate"))
            {
                string str = PlayerPrefs.GetString("DChallengeSelectedDate");
                // The date is stored as its Ticks count; a saved value that is not a valid long
                // makes long.Parse throw.
                return new DateTime(long.Parse(str));
            }
            return DateTime.Now;
        }
        set
        {
            PlayerPrefs.SetString("DChallengeSelectedDate", value.Ticks.ToString());
        }
    }
           
    public int GetCompletedChallengesOnMonth(int month, int year)
    {
        int count = 0;
        int days = DateTime.DaysInMonth(year, month);
        // Each day is checked separately; days outside the four buckets still reach HasCompleted,
        // with a null key and index -1.
        for (int i = 0; i < days; i++)
        {
            if (HasCompleted(new DateTime(year, month, i+1)))
                count++;
        }
        return count;
    }
    
    public void Complete(DateTime dateTime)
    {
        EconomyService.AddBit(GetDailyKey(dateTime), DateToIndex(dateTime));
    }
    
    public void InComplete(DateTime dateTime)
    {
        EconomyService.DelBit(GetDailyKey(dateTime), DateToIndex(dateTime));
    }
    
    public bool HasCompleted(DateTime dateTime)
    {
        return EconomyService.HasBit(GetDailyKey(dateTime), DateToIndex(dateTime));
    }

}
}
