using CardGameSystem;
using UnityEngine;

/// <summary>
/// Lets a card move into slot 0 no matter what, and into any other slot only once per deal, and
/// only if it has the start rank.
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
