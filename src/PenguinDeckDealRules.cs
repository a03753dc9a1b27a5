using CardGameSystem;
using UnityEngine;

/// <summary>
/// Takes no card at deal index 0, so the first card dealt stays on the tableau; at any other index
/// it takes one card per deal, and only if it has the start rank.
/// </summary>
public class PenguinDeckDealRules : MonoBehaviour, IDeckDealRules
{
    private Deck deck;
    public DeckRuleBasicGame bGame;
    private int Counter;

    private void Awake()
    {
        deck = GetComponent<Deck>();
    }

    public void Reset()
    {
        Counter = 0;
    }

    public Deck GetDeck()
    {
        return deck;
    }

    public bool IsOpened()
    {
        return true;
    }

    public bool IsTargetForCard(int index, Card card)
    {
        if (index != 0)
        if (Counter == 0)
            if (bGame.RankStartWith == card.Rank)
            {
                // Counter closes this slot path after one card until Reset is called.
                Counter++;
                return true;
            }
        return false;
    }
}
