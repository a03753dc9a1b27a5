/*
 * Lays out the cards of the Deck on the same GameObject in a line starting at the deck's position,
 * each card offset from the one before by a closed or opened gap, and eases the cards toward those
 * targets every frame. UpdateState drives each frame. CalculateTargetTransform rebuilds targets
 * only while InvalidState is set, running SelectSpaces and then the state, space and target steps
 * in that order, because each step reads fields the step before wrote. Cards are then lerped
 * toward their targets and VisibilityState sets their Draw flags. Gaps shrink from their maximum
 * toward their minimum to keep the spread within Distance, and ResetState snaps cards straight
 * onto fresh targets.
 */
using UnityEngine;

namespace CardGameSystem
{
    [System.Serializable]
    public class DeckShapeDirection : MonoBehaviour, IDeckShape
    {
        private Deck deck;

        [Header ( "Shape Properties" )]
        public bool UseDirection = true;
        public Vector2 Direction = Vector2.down;
        public Vector2 EndPoint = Vector2.zero;
        /// <summary>
        /// Longest spread length that the gaps are shrunk to fit.
        /// </summary>
        public float Distance = 0f;
        /// <summary>
        /// Gap range used after a card that is not open; the opened pair applies after an Open or
        /// Opening card.
        /// </summary>
        public float MinSpaceClosed;
        public float MaxSpaceClosed;
        public float MinSpaceOpened;
        public float MaxSpaceOpened;
        /// <summary>
        /// Chooses which end gives way when even minimum gaps exceed Distance.
        /// </summary>
        public bool ShrinkInTop = false;
        /// <summary>
        /// When false, UpdateState leaves cards where they are while the deck is locked.
        /// </summary>
        public bool CalculateWhenLocked = true;

        [Header ( "Speed Properties" )]
        [Range ( 1, 25 )]
        public float DragRate = 1f;
        [RangeWithStep ( 1, 100, 1 )]
        public float KeepRate = 1f;

        [Header ( "Card Properties" )]
        public bool UseCardVisibleRange = false;
        /// <summary>
        /// -1 spreads every card; other values limit the spread, in ShrinkInBottom mode only.
        /// </summary>
        public int CardVisibleCount = -1;

        public float WorldRotation;

        /// <summary>
        /// When set, CalculateTargetTransform keeps the old targets. This is separate from
        /// deck.Locked.
        /// </summary>
        public bool Locked { get; set; }

        public void Setup ( LayoutDeck layout )
        {
            // Copies layout values only; targets computed earlier stay in place until Invalidate
            // or ResetState runs.
            UseDirection = layout.UseDirection;
            Distance = layout.Distance;
            EndPoint = layout.EndPoint;
            Direction = layout.Direction;
            MinSpaceClosed = layout.MinSpaceClosed;
            MaxSpaceClosed = layout.MaxSpaceClosed;
            MinSpaceOpened = layout.MinSpaceOpened;
            MaxSpaceOpened = layout.MaxSpaceOpened;
            ShrinkInTop = layout.ShrinkInTop;
            CalculateWhenLocked = layout.CalculateWhenLocked;
            DragRate = layout.DragRate;
            KeepRate = layout.KeepRate;
            UseCardVisibleRange = layout.UseCardVisibleRange;
            CardVisibleCount = layout.CardVisibleCount;
        }

        /// <summary>
        /// Direction actually used for offsets, set by CalculateEndPoint.
        /// </summary>
        private Vector2 ShapeDirection;
        /// <summary>
        /// Starts true, so the first CalculateTargetTransform builds targets.
        /// </summary>
        private bool InvalidState = true;
        /// <summary>
        /// Ocount and Ccount count the opened and closed gaps after the first spread card. The D
        /// fields sum those gaps' minimum and maximum lengths, Ospace and Cspace hold the gap sizes
        /// chosen, and VisibleIndex is the first spread card.
        /// </summary>
        private int Ocount;
        private int Ccount;
        private float ODmax;
        private float ODmin;
        private float CDmax;
        private float CDmin;
        private float Dmax;
        private float Dmin;
        private float Cspace;
        private float Ospace;
        private int VisibleIndex;

        public void Invalidate ()
        {
            // The next CalculateTargetTransform rebuilds targets instead of reusing the last
            // layout.
            InvalidState = true;
        }

        private void CalculateStateValuesShrinkInBottom ()
        {
            ODmax = ODmin = 0;
            CDmax = CDmin = 0;

            Ocount = 0;
            Ccount = 0;

            // For example, 10 cards with CardVisibleCount 3 give 10 - 2 = 8, so only cards 8 and 9
            // are spread and the lower ones stack.
            VisibleIndex = CardVisibleCount == -1 ? 0 : Mathf.Clamp ( deck.Count - ( CardVisibleCount - 1 ), 0, deck.Count - 1 );

            Card card = null;
            Card prevcard = null;
            for ( int i = VisibleIndex; i < deck.Count; i++ )
            {
                card = deck[i];
                // The first spread card sits at its base and adds no gap.
                if ( prevcard != null )
                {
                    if ( card.UseOpenedSpace )
                    {
                        Ocount += 1;
                        ODmin += MinSpaceOpened;
                        ODmax += MaxSpaceOpened;
                    }
                    else
                    {
                        Ccount += 1;
                        CDmin += MinSpaceClosed;
                        CDmax += MaxSpaceClosed;
                    }
                }
                Dmax = ODmax + CDmax;
                Dmin = ODmin + CDmin;
                prevcard = card;
            }
        }

        /// <summary>
        /// Same totals as the bottom variant, but always counted from card 0.
        /// </summary>
        private void CalculateStateValuesShrinkInTop ()
        {
            ODmax = ODmin = 0;
            CDmax = CDmin = 0;

            Ocount = 0;
            Ccount = 0;

            VisibleIndex = 0;

            Card card = null;
            Card prevcard = null;
            for ( int i = VisibleIndex; i < deck.Count; i++ )
            {
                card = deck[i];
                if ( prevcard != null )
                {
                    if ( card.UseOpenedSpace )
                    {
                        Ocount += 1;
                        ODmin += MinSpaceOpened;
                        ODmax += MaxSpaceOpened;
                    }
                    else
                    {
                        Ccount += 1;
                        CDmin += MinSpaceClosed;
                        CDmax += MaxSpaceClosed;
                    }
                }
                Dmax = ODmax + CDmax;
                Dmin = ODmin + CDmin;
                prevcard = card;
            }
        }

        private void CalculateSpaceValuesShrinkInBottom ()
        {
            // Gaps start at their maximum and stay there whenever Dmax already fits within
            // Distance.
            Cspace = MaxSpaceClosed;
            Ospace = MaxSpaceOpened;
            if ( Dmax > Distance )
            {
                if ( Dmin > Distance )
                {
                    // Moves the first spread card upward one card at a time; each step removes
                    // that card's minimum gap until the minimum sum fits.
                    while ( Dmin > Distance )
                    {
                        Card visiblecard = deck[++VisibleIndex];
                        if ( visiblecard.UseOpenedSpace )
                        {
                            ODmin -= MinSpaceOpened;
                            Ocount -= 1;
                        }
                        else
                        {
                            CDmin -= MinSpaceClosed;
                            Ccount -= 1;
                        }
                        Dmin = ODmin + CDmin;
                    }
                }

                float space;
                // Example: Distance 10, Ocount 4, Ccount 2, opened gaps 1 to 3, closed gaps 0.5 to
                // 1, so CDmin is 1. Ospace = clamp(9 / 5) = 1.8, leaving 10 - 7.2 = 2.8, and
                // Cspace = clamp(2.8 / 3) ≈ 0.93.
                space = Distance - CDmin;
                Ospace = Mathf.Clamp ( space / ( Ocount + 1 ), MinSpaceOpened, MaxSpaceOpened );
                space = Ospace * Ocount;
                space = Distance - space;
                Cspace = Mathf.Clamp ( space / ( Ccount + 1 ), MinSpaceClosed, MaxSpaceClosed );
            }
        }

        private void CalculateSpaceValuesShrinkInTop ()
        {
            Cspace = MaxSpaceClosed;
            Ospace = MaxSpaceOpened;

            // Walks down from the second-to-last card, removing minimum gaps until they fit or the
            // index drops below zero. With fewer than two cards, the maximum gaps stay.
            VisibleIndex = deck.Count - 2;
            if ( Dmax > Distance && VisibleIndex >= 0 )
            {
                if ( Dmin > Distance )
                {
                    while ( Dmin > Distance && VisibleIndex >= 0 )
                    {
                        Card visiblecard = deck[VisibleIndex--];
                        if ( visiblecard.UseOpenedSpace )
                        {
                            ODmin -= MinSpaceOpened;
                            Ocount -= 1;
                        }
                        else
                        {
                            CDmin -= MinSpaceClosed;
                            Ccount -= 1;
                        }
                        Dmin = ODmin + CDmin;
                    }
                }

                float space;
                space = Distance - CDmin;
                Ospace = Mathf.Clamp ( space / ( Ocount + 1 ), MinSpaceOpened, MaxSpaceOpened );
                space = Ospace * Ocount;
                space = Distance - space;
                Cspace = Mathf.Clamp ( space / ( Ccount + 1 ), MinSpaceClosed, MaxSpaceClosed );
            }
        }

        private void CalculateTargetValuesShrinkInBottom ()
        {
            Card card = null;
            Card prevcard = null;
            // Cards below VisibleIndex stack on the deck position with zero gap.
            for ( int i = 0; i < VisibleIndex; i++ )
            {
                card = deck[i];
                card.TargetPosition = WorldPosition;
                card.TargetDistance = 0;
                card.TargetRotation = 0;
                card.TargetSortingOrder = i * 2;
            }
            for ( int i = VisibleIndex; i < deck.Count; i++ )
            {
                prevcard = card;
                card = deck[i];
                // When VisibleIndex is above 0, card still holds the last stacked card, so the
                // first spread card is already offset one gap from the stack.
                if ( prevcard == null )
                {
                    card.TargetPosition = WorldPosition;
                    card.TargetDistance = 0;
                    card.TargetRotation = 0;
                }
                else
                {
                    card.TargetDistance = card.UseOpenedSpace ? Ospace : Cspace;
                    card.TargetPosition = prevcard.TargetPosition + ShapeDirection * card.TargetDistance;
                    card.TargetRotation = 0;
                }
                card.TargetSortingOrder = i * 2;
            }
        }

        private void CalculateTargetValuesShrinkInTop ()
        {
            Card card = null;
            Card prevcard = null;

            for ( int i = 0; i < deck.Count; i++ )
            {
                prevcard = card;
                card = deck[i];
                if ( prevcard == null )
                {
                    card.TargetPosition = WorldPosition;
                    card.TargetDistance = 0;
                    card.TargetRotation = 0;
                }
                else
                {
                    card.TargetDistance = card.UseOpenedSpace ? Ospace : Cspace;
                    card.TargetPosition = prevcard.TargetPosition + ShapeDirection * card.TargetDistance;

                    // Any card whose target lies farther than Distance from the deck position
                    // collapses onto the previous card with zero gap.
                    Vector2 dp = (Vector2) card.TargetPosition - WorldPosition;
                    float d = dp.magnitude;
                    if ( d > Distance )
                    {
                        card.TargetPosition = prevcard != null ? prevcard.TargetPosition : WorldPosition;
                        card.TargetDistance = 0;
                    }

                    card.TargetRotation = 0;
                }
                card.TargetSortingOrder = i * 2;
            }
        }

        public void ResetState ()
        {
            // Invalidate comes before CalculateTargetTransform so that targets are rebuilt, then
            // each card is placed on its target instantly with no easing.
            Vector2 position = WorldPosition;
            if ( deck != null )
            {
                CalculateEndPoint ();
                Invalidate ();
                CalculateTargetTransform ();
                for ( int i = 0; i < deck.Count; i++ )
                {
                    Card card = deck[i];
                    card.WorldPosition = card.TargetPosition;
                    card.WorldRotation = card.TargetRotation;
                    card.LocalRotation = 0;
                    card.SortingOrder = deck.GetSortingOrder ( i );
                    card.TargetSortingOrder = card.SortingOrder;
                }
            }
        }

        public Vector2 WorldPosition
        {
            get
            {
                // The deck's LocalPosition, or zero before Awake has found a Deck.
                return deck != null ? deck.LocalPosition : Vector2.zero;
            }
        }

        void Awake ()
        {
            deck = this.GetComponent<Deck> ();
        }

        public void CalculateEndPoint ()
        {
            if ( !UseDirection )
            {
                // Derives direction and length from the grid offset of EndPoint, clipped to the
                // tableau bounds; left-hand mirroring is not applied here.
                Vector2 startpoint = ( Vector2 ) deck.transform.position;
                Vector2 endpoint = startpoint + Tableau.Instance.GetGridOffset ( EndPoint );
                endpoint = Tableau.Instance.ClipToBounds ( endpoint );
                Vector2 direction = endpoint - startpoint;
                Direction = direction.normalized;
                Distance = direction.magnitude;
                ShapeDirection = Direction;
            }
            else
            {
                // For example, Direction (1, -1) becomes (-1, -1) for left-handed play.
                if ( GameControlSettings.LeftHand )
                    ShapeDirection = new Vector2 ( Direction.x * -1, Direction.y );
                else
                    ShapeDirection = Direction;
            }
        }

        private void SelectSpaces ()
        {
            Card card = null;
            Card prev = null;
            for ( int i = 0; i < deck.Count; i++ )
            {
                prev = card;
                card = deck[i];
                if ( prev != null )
                {
                    // A card's gap depends on the card before it: an Open or Opening card is
                    // followed by an opened gap, and the first card always gets a closed one.
                    card.UseOpenedSpace = prev.State == CardTurnState.Open || prev.State == CardTurnState.Opening;
                }
                else
                {
                    card.UseOpenedSpace = false;
                }
                prev = card;
            }
        }

        public void CalculateTargetTransformShrinkInBottom ()
        {
            if ( InvalidState )
            {
                // Clearing the flag makes later frames reuse these targets until Invalidate is
                // called.
                InvalidState = false;
                SelectSpaces ();
                CalculateStateValuesShrinkInBottom ();
                CalculateSpaceValuesShrinkInBottom ();
                CalculateTargetValuesShrinkInBottom ();
            }
        }

        public void CalculateTargetTransformShrinkInTop ()
        {
            if ( InvalidState )
            {
                // The flag stays set, so this mode rebuilds its targets on every call.
                InvalidState = true;
                SelectSpaces ();
                CalculateStateValuesShrinkInTop ();
                CalculateSpaceValuesShrinkInTop ();
                CalculateTargetValuesShrinkInTop ();
            }
        }

        public void CalculateTargetTransform ()
        {
            // An empty deck or a locked shape keeps whatever targets the cards already have.
            if ( deck.Count > 0 && !Locked )
            {
                if ( ShrinkInTop )
                    CalculateTargetTransformShrinkInTop ();
                else
                    CalculateTargetTransformShrinkInBottom ();
            }
        }

        private void VisibilityState ()
        {
            Card card = null;
            Card prev = null;
            Card next = null;
            // Draw will be set to false if it colliding with card ahead.
            for ( int c = 0; c < deck.Count; c++ )
            {
                int n = c + 1;
                prev = card;
                card = deck[c];
                next = n >= deck.Count ? null : deck[n];
                // A selected card draws itself, its shadow and the card under it. The top card
                // always draws. Any other card draws when the next card sits a gap above it, or
                // while it is still moving.
                if ( card.Selected )
                {
                    card.Draw = true;
                    card.ShadowDraw = true;
                    if ( prev != null )
                        prev.Draw = true;
                }
                else if ( next == null )
                {
                    card.Draw = true;
                }
                else
                {
                    Vector2 wp = prev != null ? prev.WorldPosition + ShapeDirection * card.TargetDistance : card.TargetPosition;
                    float md = ( wp - card.WorldPosition ).sqrMagnitude;
                    card.Draw = next.TargetDistance != 0;
                    // This reads as (!Draw && md > 1) || deck.Locked. A card covered by a zero-gap
                    // neighbour draws again only when it is more than 1 unit (squared) from its
                    // follow point, or when the deck is locked.
                    if ( !card.Draw && md > 1f || deck.Locked )
                    {
                        card.Draw = true;
                    }
                }
            }
        }

        public void UpdateState ( float delta )
        {
            CalculateTargetTransform ();

            // Per-frame lerp factors, for example delta 0.016 with KeepRate 30 gives 0.48, capped
            // at 1.
            float drate = Mathf.Clamp01 ( delta * DragRate );
            float krate = Mathf.Clamp01 ( delta * KeepRate );

            Card prevcard = null;
            for ( int i = 0; i < deck.Count; i++ )
            {
                Card card = deck[i];
                if ( !card.Selected )
                {
                    // Cards move when CalculateWhenLocked is set or the deck is unlocked.
                    if ( CalculateWhenLocked || ( !CalculateWhenLocked && deck.Locked == false ) )
                    {
                        // Each card follows the previous card's current position plus its own gap,
                        // so the cards trail one another in a chain. The first card heads for its
                        // TargetPosition.
                        Vector2 wp = prevcard != null ? prevcard.WorldPosition + ShapeDirection * card.TargetDistance : card.TargetPosition;
                        // Cards with a small SelectScale settle at KeepRate and refresh their
                        // sorting order. Others move at DragRate and keep their current order.
                        if ( card.SelectScale < 0.05f )
                        {
                            card.WorldPosition = Vector2.Lerp ( card.WorldPosition, wp, krate );
                            card.WorldRotation = Mathf.LerpAngle ( card.WorldRotation, card.TargetRotation, krate );
                            card.SortingOrder = deck.GetSortingOrder ( i );
                        }
                        else
                        {
                            card.WorldPosition = Vector2.Lerp ( card.WorldPosition, wp, drate );
                            card.WorldRotation = Mathf.LerpAngle ( card.WorldRotation, card.TargetRotation, drate );
                        }
                    }
                }
                prevcard = card;
            }

            // Runs after the moves because it compares the updated WorldPositions.
            VisibilityState ();
        }
    }
}
