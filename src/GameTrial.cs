/*
 * Tracks free trial plays for games tied to a store item. The remaining count is stored in
 * PlayerPrefs under "Trials." plus the item id and defaults to 1. AddTrial uses one trial. CanPlay
 * checks ownership through EconomyService and then the count. The callback overload asks the user
 * through ChooseBox and reports 0 to play, 1 to purchase or 2 for premium. Games without an
 * itemId, or whose item is owned, are always playable.
 */
using System;

using CyveTix.Game.Data;

using EldeTo.Economy;

using I2.Loc;

using UnityEngine;
using UnityEngine.Events;

using CardGameSystem;

public class GameTrial
{
    /// <summary>
    /// Uses up one trial, never going below zero; a null game or one with no itemId is ignored.
    /// </summary>
    public static void AddTrial(GameData game)
    {
        if (game != null && game.HasKey("itemId"))
        {

            string itemId = game["itemId"];

            int trialCount = PlayerPrefs.GetInt("Trials." + itemId, 1);
            if (trialCount > 0)
            {
                trialCount--;

                PlayerPrefs.SetInt("Trials." + itemId, trialCount);
            }
        }
    }

    public static bool CanPlay(GameData game)
    {
      
        if (game.HasKey("itemId"))
        {
            string itemId = game["itemId"];

            if (!EconomyService.IsItemOwned(itemId))
            {
                int trialCount = PlayerPrefs.GetInt("Trials." + itemId, 1);
                return trialCount > 0;
            }
        }

        return true;
    }

    /// <summary>
    /// Answers through the callback: 0 play, 1 purchase, 2 premium. Choosing cancel calls nothing.
    /// </summary>
    public static void CanPlay(GameData game, Action<int> callback)
    {

        if (game.HasKey("itemId"))
        {
            string itemId = game["itemId"];

            if (!EconomyService.IsItemOwned(itemId))
            {
                int trialCount = PlayerPrefs.GetInt("Trials." + itemId, 1);

                // The trial option is offered only when exactly one trial remains; any other count
                // shows purchase, premium and cancel.
                if (trialCount == 1)
                {
                    ChooseBox.Show(
                         game.Name,
                        new string[] { ScriptLocalization.PLAY_TRIAL, ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL },
                        result =>
                       {
                           // Index 3 is cancel and falls through with no callback.
                           switch (result)
                           {
                               case 0:
                                   callback(0);
                                   break;
                               case 1:
                                   callback(1);
                                   break;
                               case 2:
                                   callback(2);
                                   break;
                           }
                       });

                }
                else
                {
    
                    ChooseBox.Show(
                        game.Name,
                        new string[] { ScriptLocalization.PURCHASE  , ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL },
                        result =>
                        {
                            // Without the trial button the indices shift by one, so they are
                            // remapped: 0 means purchase (1) and 1 means premium (2).
                            switch (result)
                            {
                                case 0:
                                    callback(1);
                                    break;
                                case 1:
                                    callback(2);
                                    break;
                            }
                        });
                }
            }
            else
            {
                callback(0);
            }
        }
        else
        {
            callback(0);
        }
    }
}
