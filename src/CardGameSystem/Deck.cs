/*
 * A MonoBehaviour pile of cards, where CardList keeps the order with index 0 at the bottom and the
 * last entry on top. Most queries index into that list from either end. Rule questions such as
 * whether cards can be placed, taken, dragged, clicked or solved go to RuleComparer, and each has
 * a fixed answer when it is null. Layout and visuals are handled by an IDeckShape component, a
 * child shadow and a child mark, all found in Start; every change to CardList calls
 * InvalidateShape first so the shape can recompute. EventSystem pointer events are relayed to a
 * static list of input handlers shared by all decks, and ToJson writes out the cards, the integer
 * parameters and Id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using CardGameDef;
using CardGameSystem;
using CardGameSystem.Theme;

namespace CardGameSystem
{
	[System.Serializable]
	[RequireComponent( typeof( SpriteRenderer ) )]
	[RequireComponent( typeof( BoxCollider2D ) )]

	public class Deck : MonoBehaviour, IPointerClickHandler, IDropHandler, IDragHandler ,IBeginDragHandler ,IEndDragHandler
	{
		/// <summary>
		/// DeckManager.GetDeck and GetDeckId look decks up by this value and return the first
		/// match, so a duplicate Id hides the later deck. ToJson also writes it out.
		/// </summary>
		public int Id;

		/// <summary>
		/// When this is null, each rule query falls back to a fixed answer: placing, auto-solving
		/// and solved answer true, while taking, dragging and clicking answer false.
		/// </summary>
		public DeckRuleComparer RuleComparer;

		public int Priority;
		/// <summary>
		/// This is the base for GetSortingOrder. With the default 2, card index 0 gets order 4 and
		/// index 1 gets 6, so the odd orders fall between cards.
		/// </summary>
		public int SortingOrderBase = 2;
		/// <summary>
		/// This is a counter rather than a flag, so nested IncLockCount/DecLockCount pairs keep the
		/// deck locked until the last release. Reset sets it back to zero.
		/// </summary>
		int lockCount = 0;

		[SerializeField]
		public List<ParameterData> parameters = new List<ParameterData>();

		[SerializeField]
		public List<Card> CardList = new List<Card>();

		/// <summary>
		/// This optional layout component sits on the same GameObject, and every call into it is
		/// guarded against null.
		/// </summary>
		IDeckShape DeckShape;

		TableauDeckShadow   deckShadow;

		TableauDeckMark		deckMark;

		SpriteRenderer spriteRenderer;

		BoxCollider2D boxCollider;

		/// <summary>
		/// SetupBackground only ever reads index 0.
		/// </summary>
		Color[] colors = new Color[] {Color.white,Color.white,Color.white};

		private ParameterData FindParameter(string key )
        {
            foreach( ParameterData data in parameters  )
            {
                if( data.Key == key )
                {
                    return data;
                }
            }

            return null;
        }

        public void SetParameters(ParameterData[] data )
        {
            // Replaces the whole list with a new list built from the array, so keys set earlier
            // are dropped.
            parameters = new List<ParameterData>( data );
        }

        public void SetParameter(string key ,int value )
        {
            ParameterData data = FindParameter(key);

            if( data == null )
            {
                data = new ParameterData();
                data.Key = key;
                data.Value = value;

                parameters.Add(data);
            }
            else
            {
                data.Value = value;
            }
        }

        /// <summary>
        /// A missing key reads as 0, which lets AddParameter and SubParameter start counting from
        /// zero on a new key.
        /// </summary>
        public int GetParameter(string key  )
        {
            ParameterData data = FindParameter(key);

            if( data != null )
            {
                return data.Value;
            }

            return 0;
        }

        public void AddParameter(string key , int value  ) 
        {
            // This is a read-modify-write. AddParameter("x", 3) on a missing key stores 3, and a
            // second call stores 6.
            SetParameter(key,GetParameter(key) + value );
        }

        public void SubParameter(string key , int value  )
        {
            SetParameter(key,GetParameter(key) - value );
        }

		public IHandRules[] GetHandRules( )
		{
			return RuleComparer != null ? RuleComparer.GetHandRules() : null;
		}

		public IDeckRules[] GetDeckRules(   )
		{
			return RuleComparer != null ? RuleComparer.GetDeckRules() : null;
		}

		public IDeckAutoSolvable[] GetAutoRules(   )
		{
			return RuleComparer != null ? RuleComparer.GetAutoRules() : null;
		}

		public bool OnClick(   )
		{
			// The click goes to an IDeckClickHandler on the same GameObject; without one, the
			// method returns false.
			IDeckClickHandler handler = GetComponent<IDeckClickHandler>();
			if( handler != null )
			{
				return handler.OnClicked();
			}
			return false;
		}		

		public bool CanBePlaceCards( Card[] hand )
		{
			return RuleComparer != null ? RuleComparer.CanBePlaceCards(this, hand) : true;
		}

		public bool CanBeTakeCards( Card card , List<Card> picked = null )
		{
			return RuleComparer != null ? RuleComparer.CanBeTakeCards(this,card, picked) : false;
		}

		public bool CanBePlacedOnTarget( Deck sourceDeck, Card[] cards )
		{
			return RuleComparer != null ? RuleComparer.CanBePlacedOnTarget(sourceDeck, this, cards ) : false;
		}

		public bool AutoSolvable()
		{
			return RuleComparer != null ? RuleComparer.IsSolvable(this) : true;
		}

		public bool IsSolved()
		{
			return RuleComparer != null ? RuleComparer.IsSolved(this) : true;
		}

		/// <summary>
		/// The rule properties from here through HowManyCardsCanBePlaced forward to RuleComparer.
		/// Without one they read false, null, CardTurnDirection.None or 0.
		/// </summary>
		public bool LaunchCardPickFailed
		{
			get { return RuleComparer != null ? RuleComparer.LaunchCardPickFailed : false; }
		}

		public bool CanBeDragged
		{
			get { return RuleComparer != null ? RuleComparer.CanBeDragged : false ; }
		}

		public bool CanBeClicked
		{
			get { return RuleComparer != null ? RuleComparer.CanBeClicked : false; }
		}

		public bool SwapUndoCards
		{
			get { return RuleComparer != null ? RuleComparer.SwapUndoCards : false; }
		}

		public Deck AutoTarget
		{
			get { return RuleComparer != null ? RuleComparer.AutoTarget : null; }
		}

		public CardTurnDirection AutoDirection
		{
			get { return RuleComparer != null ? RuleComparer.AutoDirection : CardTurnDirection.None; }
		}

		public int HowManyCardsCanBePlaced
		{
			get { return RuleComparer != null ? RuleComparer.HowManyCardsCanBePlaced : 0; }
		}

		public Vector2 LocalPosition
		{
			get
			{
				// Converts the world position into playground coordinates. With no playground it
				// returns the origin, not the world position.
				if (Playground.Instance != null)
				{
					return Playground.Instance.ToLocalPoint(transform.position);
				}

				return Vector2.zero;
			}

		}

		public Vector2 WorldPosition
		{
			get
			{
				return transform.position;
			}
		}

		/// <summary>
		/// Reads only the x scale; the setter writes the same value to all three axes.
		/// </summary>
		public float LocalScale
		{
			get
			{
				return transform.localScale.x;
			}
			set
			{
				transform.localScale = new Vector3( value, value, value );
			}
		}


		/// <summary>
		/// Until Start has cached boxCollider, reads return zero and writes are ignored.
		/// </summary>
		public Vector2 ColliderSize
		{
			get
			{
				return boxCollider != null ? boxCollider.size : Vector2.zero;
			}
			set
			{
				if( boxCollider != null )
				{
					boxCollider.size = value;
				}

			}
		}


		public bool Locked
		{
			get { return lockCount > 0; }
		}

		/// <summary>
		/// A debug aid that draws a point at each card's TargetPosition and skips null slots.
		/// </summary>
		private void OnDrawGizmos()
		{
			for( int i = 0 ; i <CardList.Count ; ++i  )
			{
				Card card = CardList[i];

				if( card != null )
				{
					DebugExtension.DrawPoint(card.TargetPosition, 5.0f  );
				}
			}
		}

		/// <summary>
		/// Locked stays true until each increment is matched by a DecLockCount, or until Reset
		/// clears the count.
		/// </summary>
		public void IncLockCount(  )
		{
			lockCount++;
		}

		public void DecLockCount(  )
		{
			 lockCount--;
		} 

		public int Count
		{
			get
			{
				return CardList.Count;
			}
		}

		/// <summary>
		/// Counts the cards resting in the pile: a card is skipped if it is Selected or its
		/// SelectScale is at least 0.01. For example, 10 cards with one selected and one at
		/// SelectScale 0.3 give 8. DeckShadow sizes itself from this count.
		/// </summary>
		public int GetInsideCount()
		{
			int cnt = 0;
			for (int i = 0; i < CardList.Count; ++i)
			{
				Card card = CardList[i];

				if ( card.Selected==true || card.SelectScale >= 0.01f )
				{
					continue;
				}

				cnt++;
			}

			return cnt;
		}

    	/// <summary>
    	/// An out-of-range index throws, as List does; GetCardWithIndex is the variant that returns
    	/// null instead.
    	/// </summary>
    	public Card this[int index]
    	{
			get
			{
				return CardList[index];
			}
	    }

		public  bool DrawShadow
		{
			set
			{
				deckShadow.Draw = value;
			}
			get
			{
				return deckShadow.Draw;
			}
    	}


		public void SetupShadow( Vector2 size )
		{
			deckShadow.Setup(size);
		}


		public void SetupShape( LayoutDeck layout)
		{
			if( DeckShape != null )
			{
				DeckShape.Setup(layout);
			}
		}

		public bool DrawMark
		{
			get
			{
				 return deckMark != null ? deckMark.Draw : false;
			}

			set
			{
				if( deckMark != null )
				{
					deckMark.Draw = value;
				}
			}
		}

		/// <summary>
		/// A fixed 80 by 100 rectangle centred on the deck's world x and y, independent of scale,
		/// collider size or card count. A deck at (200, 300) covers x 160 to 240 and y 250 to 350.
		/// </summary>
		public Rect Bounds
		{
			get
			{
				return new Rect(transform.position.x - 40.0f ,  transform.position.y-50.0f , 80, 100.0f );
			}
		}

		private void SetupBackground()
		{
			// This needs spriteRenderer, so it can only run after Start has cached it. The sprite
			// comes from the current theme, and the tint is always colors[0].
			Sprite = ThemeManager.Instance.GetThemeDeckMark();
			int index = 0;
			spriteRenderer.color = colors[ index ];
		}

		// Start is called before the first frame update
		void Start()
		{
			// The components are cached before SetupBackground and Reset run, because both of them
			// use these fields.
			spriteRenderer = GetComponent<SpriteRenderer>();
			boxCollider = GetComponent<BoxCollider2D>();

			// The true argument includes inactive children, so a hidden mark or shadow is still
			// found.
			deckMark = GetComponentInChildren<TableauDeckMark>(true);
			deckShadow = GetComponentInChildren<TableauDeckShadow>(true);
			DeckShape = GetComponent<IDeckShape>();

			transform.position += new Vector3(0, 0, -0.0001f);

			SetupBackground();
			Reset();
		}
        
        public void ResetShape()
        {
			if( DeckShape != null )
			{
				DeckShape.ResetState();
			}	
        }
        
        public void InvalidateShape()
        {
			if( DeckShape != null )
			{
				DeckShape.Invalidate();
			}
        }

		public void UpdateDeckMarkRenderer(  )
		{
			// The background and the mark are hidden while the bottom card sits within sqrt(10),
			// about 3.16 units, of the deck, and shown once it is farther away. A bottom card 2
			// units off gives a squared distance of 4, so both stay hidden. Converting to Vector2
			// drops z, and an empty deck always shows both.
			if( CardList.Count > 0 )
			{
				Vector2 p = CardList[0].transform.position;
				Vector2 p2 = transform.position;
				
				float sqrt = (p - p2).SqrMagnitude();
				bool b = (sqrt > 10.0f );
				spriteRenderer.enabled = b;
				deckMark.RenderMesh = b;
			}
			else
			{
				deckMark.RenderMesh = true;
				spriteRenderer.enabled = true;
			}
		}

		/// <summary>
		/// Refreshes the renderer visibility first, then advances the shape by deltaTime, then
		/// updates the shadow from GetInsideCount.
		/// </summary>
		public void UpdateState( float deltaTime )
		{
			UpdateDeckMarkRenderer();

			if( DeckShape != null )
			{
				DeckShape.UpdateState(deltaTime);

			}

			if( deckShadow != null )
			{
				deckShadow.UpdateState();
			}

		}

		/// <summary>
		/// Runs every IDeckReset component on this GameObject, then invalidates and resets the
		/// shape. It clears all locks whatever IncLockCount calls are outstanding, and it leaves
		/// the cards in CardList.
		/// </summary>
		public void Reset()
		{
			IDeckReset[] reset = GetComponents<IDeckReset>();

			foreach( IDeckReset handler in reset )
			{
				handler.Reset();
			}

			InvalidateShape();
			ResetShape();
			lockCount = 0;
		}

		public void RemoveCard(Card card)
		{
			// FromDeck is set only when the card really was here. A card missing from the list is
			// left untouched and the shape is not invalidated, and CurrDeck is not changed either
			// way.
			if (CardList.Contains(card))
			{
				InvalidateShape();

				card.FromDeck = this;
				CardList.Remove(card);
			}
		}

		/// <summary>
		/// Empties the list without deleting the cards or touching their CurrDeck or FromDeck;
		/// DestroyCards is the variant that deletes them.
		/// </summary>
		public void RemoveAllCards()
		{
			InvalidateShape();
			CardList.Clear();
		}

		/// <summary>
		/// Returns cards 0 through index inclusive, bottom first; with 5 cards, index 2 returns
		/// cards 0, 1 and 2. An out-of-range index, including the -1 that IndexOf gives for a
		/// missing card, returns an empty array.
		/// </summary>
		public Card[] GetCardsFromBottom(int index)
		{
			if (index < 0 || index >= CardList.Count )
			{
				return new Card[0];
			}

			return CardList.GetRange(0, index + 1).ToArray();
		}

		/// <summary>
		/// Returns the card at index and every card above it; with 5 cards, index 3 returns cards 3
		/// and 4.
		/// </summary>
		public Card[] GetCardsFromTop(int index)
		{
			if (index < 0 || index >= CardList.Count)
			{
				return new Card[0];
			}

			return CardList.GetRange(index, CardList.Count - index).ToArray();
		}

		/// <summary>
		/// Works like GetCardsFromBottom but leaves out the card at index. Index 3 becomes 2 and
		/// returns cards 0, 1 and 2, while index 0 becomes -1 and returns an empty array.
		/// </summary>
		public Card[] GetCardsFromUnder(int index)
		{
			index--;

			if (index < 0 || index >= CardList.Count)
			{
				return new Card[0];
			}

			return CardList.GetRange(0, index + 1).ToArray();
		}

		/// <summary>
		/// Leaves out the card at index and returns what lies above it. With 5 cards, index 3
		/// becomes 4 and returns card 4 only, and the top card returns an empty array.
		/// </summary>
		public Card[] GetCardsFromAbove(int index)
		{
			index++;

			if (index < 0 || index >= CardList.Count)
			{
				return new Card[0];
			}

			return CardList.GetRange(index, CardList.Count - index).ToArray();
		}

		public Card[] GetCardsWithCount(int index, int count)
		{
			// The range is not checked here, so index and count must lie inside the list or
			// GetRange throws.
			return CardList.GetRange(index, count).ToArray();
		}

		public Card[] GetCardsFromTop(Card card)
		{
			return GetCardsFromTop(CardList.IndexOf(card));
		}

		public Card[] GetCardsFromBottom(Card card)
		{
			return GetCardsFromBottom(CardList.IndexOf(card));
		}

		public Card[] GetCardsFromUnder(Card card)
		{
			return GetCardsFromUnder(CardList.IndexOf(card));
		}

		/// <summary>
		/// A card missing from the list gives IndexOf -1, which becomes 0 after the increment and
		/// returns the whole pile.
		/// </summary>
		public Card[] GetCardsFromAbove(Card card)
		{
			return GetCardsFromAbove(CardList.IndexOf(card));
		}

		public Card[] GetCardsWithCount(Card card, int count)
		{
			return GetCardsWithCount(CardList.IndexOf(card), count);
		}

		public int GetCardIndex( Card card )
		{
			if( card != null)
			{
				return CardList.IndexOf(card);
			}

			return -1;
		}

		/// <summary>
		/// Counts the card itself and every card above it: index 3 of 5 gives 2, and a missing card
		/// gives 0.
		/// </summary>
		public int GetCardsLeft(Card card)
		{
			int index =  CardList.IndexOf(card);

			if( index >=0 && index < CardList.Count )
			{
				return CardList.Count - index;
			}

			return 0;
		}

		public int SortingOrder
		{
			get
			{
				return spriteRenderer.sortingOrder;
			}

			set
			{
				spriteRenderer.sortingOrder = value;
			}
		}

		public bool Draw
		{
			get
			{
				return spriteRenderer.enabled;
			}

			set
			{
				spriteRenderer.enabled = value;
			}
		}

		public bool Picked
		{
			get;
			set;
		}

		public Sprite Sprite
		{
			get
			{
				return spriteRenderer.sprite;
			}

			set
			{
				spriteRenderer.sprite = value;
			}
		}


		public bool TouchEnabled
		{
			get
			{
				return boxCollider.enabled;
			}
			set
			{
				boxCollider.enabled = value;
			}
		}

		public void DestroyCards()
		{
			// Each card is deleted through CardManager while still in the list. The list is then
			// cleared, and UpdateState runs so the empty deck shows its mark and background again.
			foreach (Card card in CardList)
			{
				CardManager.DeleteCard(card);
			}

			CardList.Clear();

			UpdateState(Time.deltaTime);
		}

		public Suit FirstSuit()
		{
			return CardList.Count > 0 ? CardList[0].Suit : Suit.None;
		}

		public Suit LastSuit()
		{
			if (CardList.Count > 0)
			{
				return CardList[CardList.Count - 1].Suit;
			}
			return Suit.None;
		}
		public Card TopCard()
		{
			return CardList.Count > 0 ?  CardList[CardList.Count - 1] : null;
		}

		/// <summary>
		/// Counts down from the top, so 0 is the top card and 1 the card below it. With 5 cards,
		/// FromTop(1) reads CardList[3]; a negative index or one past the bottom returns null.
		/// </summary>
		public Card FromTop( int index )
		{
			index = CardList.Count - index - 1;

			if( index >= 0 && index < CardList.Count )
			{
				return CardList[index];
			}

			return null;
		}



		public Card GetPrev( Card card )
		{
			// A card missing from the list gives -1 - 1 = -2, so the result is null.
			int index =  CardList.IndexOf(card) - 1;

			if( index >= 0 && index < CardList.Count )
			{
				return CardList[ index ];
			}
			return null;
		}

		public Card GetNext( Card card )
		{
			// A card missing from the list gives -1 + 1 = 0, so the bottom card is returned.
			int index =  CardList.IndexOf(card) + 1;

			if( index >= 0 && index < CardList.Count )
			{
				return CardList[ index ];
			}
			return null;
		}

		public Card GetCard(int Rank, Suit Suit)
		{
			// A linear scan from the bottom that returns the first card matching both rank and
			// suit.
			foreach (Card card in CardList)
			{
				if (card.Rank == Rank && card.Suit == Suit)
				{
					return card;
				}
			}

			return null;
		}

		public Card GetCard(int cardId)
		{
			foreach (Card card in CardList)
			{
				if (card.cardId == cardId)
				{
					return card;
				}
			}

			return null;
		}

		public Card GetCardWithIndex(int index)
		{
			if (index < 0 || index >= CardList.Count)
			{
				return null;
			}

			return CardList[index];
		}

		public Card BottomCard()
		{
			return CardList.Count > 0 ? CardList[0] : null;
		}

		/// <summary>
		/// Locks the first count cards from the bottom, and -1 means all of them. The count must
		/// not exceed the number of cards.
		/// </summary>
		public void LockCards(int count = -1)
		{
			if (count == -1)
			{
				count = CardList.Count;
			}

			for (int i = 0; i < count; ++i)
			{
				CardList[i].Locked = true;
			}
		}

		public void UnlockCards(int count = -1)
		{
			if (count == -1)
			{
				count = CardList.Count;
			}

			for (int i = 0; i < count; ++i)
			{
				CardList[i].Locked = false;
			}

		}

		public void InsertCard(Card card)
		{
			// Appends the card on top and sets CurrDeck only when the card is not already here, so
			// a repeat call does nothing. FromDeck is left unchanged.
			if (CardList.Contains(card) == false)
			{
				InvalidateShape();

				card.CurrDeck = this;


				CardList.Add(card);
			}
		}

		/// <summary>
		/// Index is the card's final position, applied after the removal. If the card was not in
		/// the list, Remove does nothing and the card is still inserted.
		/// </summary>
		public void SwapCard(Card card, int index)
		{
			CardList.Remove(card);
			CardList.Insert(index, card);

			InvalidateShape();
		}

		public void InsertCards(int index, Card[] cards, bool restored)
		{
			// An index of -1, or any index at or past the end, appends the cards. Any other index
			// inserts them before the card at that index. This method neither checks for
			// duplicates nor sets CurrDeck.
			if (index == -1 || index >= CardList.Count)
			{
				InvalidateShape();

				CardList.AddRange(cards);
			}
			else
			{
				InvalidateShape();


				CardList.InsertRange(index, cards);
			}
		}

		/// <summary>
		/// DeckManager's dealing calls this. It resets the card, makes this deck both its CurrDeck
		/// and FromDeck, and appends it with no duplicate check and no shape invalidation.
		/// </summary>
		public void SetCard(Card card)
		{
			card.Reset();
			card.CurrDeck = this;
			card.FromDeck = this;
			CardList.Add(card);
		}


		/// <summary>
		/// Cards are written bottom to top, followed by the parameters and then Id.
		/// </summary>
		public JSON ToJson()
		{
			JSON json = new JSON();
			List<JSON> cardslist = new List<JSON>();
			foreach (Card card in CardList)
			{
				cardslist.Add(card.ToJson());
			}

			json["CardList"] = cardslist;

			List<JSON> parameterslist = new List<JSON>();
			foreach( ParameterData data in parameters)
			{
				parameterslist.Add(data.ToJson());
			}
			json["Parameters"] = parameterslist;

			json["Id"] = DeckManager.GetDeckId(this);

			return json;
		}

		//******************************************** Input ***************************************************************

		static List<IDeckInputHandler> inputHandlers = new List<IDeckInputHandler>();

		/// <summary>
		/// The handler list is static, so it is shared by every Deck and keeps its entries until
		/// ReleaseInputHandlers clears it. Adding the same handler twice registers it twice.
		/// </summary>
		public static void AddInputHandler( IDeckInputHandler handler  )
		{
			if( handler != null)
			{
				inputHandlers.Add(handler);
			}
		}

		public static void RemoveInputHandler( IDeckInputHandler handler  )
		{
			if( handler != null)
			{
				inputHandlers.Remove(handler);
			}
		}

		public static void ReleaseInputHandlers(  )
		{
			inputHandlers.Clear();
		}

		/// <summary>
		/// Each of the five pointer callbacks goes to every registered handler, in registration
		/// order, whose IsInputAllowed is true at that moment. One handler can therefore be blocked
		/// while the others still run.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			for( int i = 0 ; i < inputHandlers.Count ; ++i )
			{
				if( inputHandlers[i].IsInputAllowed() )
				{
					inputHandlers[i].DragBegan(this,eventData);
				}
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			for( int i = 0 ; i < inputHandlers.Count ; ++i )
			{
				if( inputHandlers[i].IsInputAllowed() )
				{
					inputHandlers[i].DragEnded(this,eventData);
				}
			}

		}

		public void OnDrag(PointerEventData eventData)
		{
			for( int i = 0 ; i < inputHandlers.Count ; ++i )
			{
				if( inputHandlers[i].IsInputAllowed() )
				{
					inputHandlers[i].Drag(this,eventData);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			for( int i = 0 ; i < inputHandlers.Count ; ++i )
			{
				if( inputHandlers[i].IsInputAllowed() )
				{
					inputHandlers[i].Click(this,eventData);
				}
			}
		}

		public void OnDrop(PointerEventData eventData)
		{
			for( int i = 0 ; i < inputHandlers.Count ; ++i )
			{
				if( inputHandlers[i].IsInputAllowed() )
				{
					inputHandlers[i].Drop(this,eventData);
				}
			}

		}

		/// <summary>
		/// Gives 2 steps per card above the base plus 2; with the default base of 2, index 3 gets 2
		/// + 2 + 6 = 10.
		/// </summary>
		public int GetSortingOrder( int index )
		{
			return SortingOrderBase + 2 + index * 2;
		}

		public void CalculateTargetTransform(  )
		{
			if( DeckShape != null )
			{
				DeckShape.CalculateTargetTransform();
			}

		}

		/// <summary>
		/// Starts from the pile's local position. Card WorldPosition values are playground points too,
		/// since the deck shape lays cards out from the deck's LocalPosition, and so is p.
		/// </summary>
		public Vector2 ClosestPoint(Vector2 p)
		{
			Vector2 Source = LocalPosition;

			// Only a strictly smaller squared distance replaces the current point, so ties keep
			// the earlier one. An empty deck returns its own LocalPosition.
			float dist = (Source - p).sqrMagnitude;

			foreach (Card card in CardList)
			{
				float dist2 = (card.WorldPosition - p).sqrMagnitude;

				if (dist2 < dist)
				{
					dist = dist2;
					Source = card.WorldPosition;
				}
			}

			return Source;
		}

		public override string ToString(  )
		{
			return "Deck: " + name + " Cards: " + CardList.Count ;
		}
	}

}
