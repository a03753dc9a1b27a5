/*
 * Sets the starting rank of the four decks named DeckA1 to DeckA4 from the top card of a freshly
 * shuffled deck and labels each of those decks with it. On a shuffle, the rank is stored as the
 * "RulesAcesBaseValue" game parameter before being applied. On a loaded game, that parameter is
 * read back, so both paths end in SetupDecks. The handlers are subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using CardGameSystem;


public class CanfieldParameterSetup : MonoBehaviour
{
    private void Start()
    {
        CardGameSetup.OnDeckShuffled += CardGameSetup_OnDeckShuffled;
        GameStateManager.Instance.OnGameLoaded += Instance_OnGameLoaded;    
    }

    private void OnDestroy()
    {
        CardGameSetup.OnDeckShuffled -= CardGameSetup_OnDeckShuffled;
        GameStateManager.Instance.OnGameLoaded -= Instance_OnGameLoaded;
    }

    private int RankValue(int rank)
    {
        while (rank > 13) rank -= 13;
        while (rank < 1) rank += 13;
        return rank;
    }

    /// <summary>
    /// Writes the rank into the DeckRuleBasicGame on the "RulesAces" object first, then labels the
    /// decks from that stored value.
    /// </summary>
    private void SetupDecks(int rank)
    {
        var parameters = GameObject.Find("RulesAces");
        var rules = parameters.GetComponent<DeckRuleBasicGame>();

        rules.RankStartWith = rank;

        SetupDeckValue("DeckA1", rules.RankStartWith);
        SetupDeckValue("DeckA2", rules.RankStartWith);
        SetupDeckValue("DeckA3", rules.RankStartWith);
        SetupDeckValue("DeckA4", rules.RankStartWith);
    }

    private void CardGameSetup_OnDeckShuffled(Deck deck)
    {
        if (deck != null)
        {
            var topCard = deck.TopCard();

            if (topCard != null)
            {
                var rank = topCard.Rank;

                GameStateManager.Instance.SetParameter("RulesAcesBaseValue", rank);

                SetupDecks(rank);
            }
        }
    }

    private void Instance_OnGameLoaded()
    {
        // With no saved value the default 13 is used, so the marks read "K".
        var rank = GameStateManager.Instance.GetParameter("RulesAcesBaseValue", 13);
        SetupDecks(rank);
    }

    private void SetupDeckValue(string name, int value)
    {
        // Indexed by rank: 1 gives "A", 13 gives "K", and 14 also gives "A"; a value outside 0 to
        // 14 throws.
        var rankText = new string[] { "A", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        var deck = DeckManager.GetDeckWithName(name);

        if (deck != null)
        {
            var mark = deck.GetComponentInChildren<TableauDeckMark>();
            if (mark != null)
            {
                mark.Text = rankText[value];
            }
        }
    }
}
