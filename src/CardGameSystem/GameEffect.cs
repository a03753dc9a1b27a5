/*
 * A base component for an effect that takes a source deck, a target deck and a card. The base
 * DoEffect does nothing and is virtual, so a derived component can supply the effect.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class GameEffect : MonoBehaviour
    {
        public virtual void DoEffect( Deck source , Deck target , Card card )
        {
            
        }
    }

}
