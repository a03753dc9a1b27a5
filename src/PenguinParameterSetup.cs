/*
 * Sets the start ranks used by the RulesKings and RulesAces rules. On a shuffle it stores the
 * deck's top card rank as the RulesKingsBaseValue parameter. On a loaded game it reads that
 * parameter back, defaulting to 13, so both paths reach SetupDecks with the same base rank.
 * RulesKings starts one rank below the base and gets a descending list of thirteen ranks.
 * RulesAces starts at the base rank. Each named deck's tableau mark shows its start rank.
 */
using CardGameSystem;
using System.Collections.Generic;
using UnityEngine;

public class PenguinParameterSetup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        CardGameSetup.OnDeckShuffled += CardGameSetup_OnDeckShuffled;
        // Both handlers are removed in OnDestroy, so the events stop calling this object once it
        // is gone.
        GameStateManager.Instance.OnGameLoaded += Instance_OnGameLoaded;
    }
    private void OnDestroy()
    {
        CardGameSetup.OnDeckShuffled -= CardGameSetup_OnDeckShuffled;
        GameStateManager.Instance.OnGameLoaded -= Instance_OnGameLoaded;
    }

    int RankValue(int rank)
    {
        // Wraps any rank into 1..13: 0 becomes 13 and 14 becomes 1, so an ace base (1) gives kings
        // a start of 13.
        while (rank > 13)
            rank -= 13;
        while (rank < 1)
            rank += 13;
        return rank;
    }

    void SetupDecks(int rank)
    {
        var go = GameObject.Find("RulesKings");
        var bGame = go.GetComponent<DeckRuleBasicGame>();
        bGame.RankStartWith = RankValue(rank - 1);
        SetupDeckValue("DeckK1", bGame.RankStartWith);
        SetupDeckValue("DeckK2", bGame.RankStartWith);
        SetupDeckValue("DeckK3", bGame.RankStartWith);
        SetupDeckValue("DeckK4", bGame.RankStartWith);
        SetupDeckValue("DeckK5", bGame.RankStartWith);
        SetupDeckValue("DeckK6", bGame.RankStartWith);
        SetupDeckValue("DeckK7", bGame.RankStartWith);

        bGame.RankList = new List<int>();
        for (int i = 0; i < 13; i++)
        {
            // Counts down from the start with wrap: a start of 3 gives 3, 2, 1, 13, 12, … , 4.
            bGame.RankList.Add(RankValue(bGame.RankStartWith - i));
        }

        go = GameObject.Find("RulesAces");
        bGame = go.GetComponent<DeckRuleBasicGame>();
        bGame.RankStartWith = RankValue(rank);
        SetupDeckValue("DeckA1", bGame.RankStartWith);
        SetupDeckValue("DeckA2", bGame.RankStartWith);
        SetupDeckValue("DeckA3", bGame.RankStartWith);
        SetupDeckValue("DeckA4", bGame.RankStartWith);
    }

    private void CardGameSetup_OnDeckShuffled(Deck deck)
    {
        if (deck != null)
        {
            Card card = deck.TopCard();
            if (card != null)
            {
                GameStateManager.Instance.SetParameter("RulesKingsBaseValue", card.Rank);

                SetupDecks(card.Rank);
            }
        }
    }

    private void Instance_OnGameLoaded()
    {
        var v = GameStateManager.Instance.GetParameter("RulesKingsBaseValue", 13);

        SetupDecks(v);
    }

    private void SetupDeckValue(string name, int value)
    {
        // Indexed directly by rank, so 1 reads A, 11 reads J and 13 reads K.
        string[] values = new string[] { "A", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        var deck = DeckManager.GetDeckWithName(name);
        if (deck != null)
        {
            var tableau = deck.GetComponentInChildren<TableauDeckMark>();
            if (tableau != null)
                tableau.Text = values[value];
        }

    }

}
