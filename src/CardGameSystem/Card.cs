/*
 * Represents one playing card as a Unity component. It holds suit and rank, layered position,
 * rotation and scale values, and a flip angle that picks the front or back sprite from the theme
 * manager. Each frame a caller runs UpdateState, which writes the combined world and local values
 * into the transform and then advances the selection-scale blend, and then UpdateShadowState for
 * the child shadow. Pointer and drag events from Unity's event system are forwarded to a static
 * list of input handlers shared by every card. Awake must run before any property that touches the
 * renderer, collider or material.
 */
using System;
using System.Collections.Generic;

using CardGameSystem.Theme;

using UnityEngine;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
    [Serializable]
    public class Card : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IDropHandler
    {

        public int      FromIndex;
        public int      PickIndex;
        public Deck     CurrDeck { get; set; }
        public Deck     FromDeck { get; set; }
        public int      Rank = 1;
        public Suit     Suit = Suit.Heart;
        public Vector2  SourcePosition = Vector2.zero;
        public Vector2  TargetPosition = Vector2.zero;
        public bool     Selected;
        public float    selectScale;
        /// <summary>
        /// Setting this also writes timeScale, so both fields match afterwards; UpdateSelectScale
        /// writes selectScale directly and leaves timeScale at its last value.
        /// </summary>
        public float    SelectScale
        {
            get { return this.selectScale; }
            set
            {
                this.selectScale = value;
                this.timeScale = value;
            }
        }
        public float    SourceRotation;
        public float    TargetRotation;
        public float    TargetDistance;
        public int      TargetSortingOrder;
        public bool     Locked { get; set; }

        public Vector2 LocalScale = Vector2.one;
        public Vector2 ThemeScale = Vector2.one;
        public Vector2 WorldScale = Vector2.one;
        public Vector2 LocalPosition = Vector2.zero;
        public Vector2 WorldPosition = Vector2.zero;
        public float LocalRotation;
        public float WorldRotation;

        private Shadow shadow;
        public bool UseOpenedSpace;

        /// <summary>
        /// Clears only the local layer of position, rotation and scale; the World values and
        /// ThemeScale are kept, and the card is made visible, shadowed and touchable again.
        /// </summary>
        public void Reset()
        {
            this.LocalPosition = Vector2.zero;
            this.LocalRotation = 0;
            this.LocalScale = Vector2.one;
            this.SelectScale = 0;
            this.timeScale = 0;
            this.Draw = true;
            this.ShadowDraw = true;
            this.TouchEnabled = true;
        }

        public void UpdateCollider()
        {
            // The hit area is taken from the sprite's bounds at call time, so it must be called
            // again after Sprite changes for the collider to match the new face.
            this.boxCollider.size = this.Sprite.bounds.size;
        }

        public void UpdateTransform()
        {
            // A hidden card also hides its shadow, but showing the card again does not turn the
            // shadow back on here.
            if (!this.Draw)
            {
                this.ShadowDraw = false;
            }
            this.transform.SetPositionAndRotation(
                Playground.Instance.ToWorldPoint(this.WorldPosition + this.LocalPosition),
                Quaternion.Euler(0, 0, this.WorldRotation + this.LocalRotation));
            // SelectScale runs from 0 to 1 and blends from normal size to SelectionScale; with
            // SelectionScale 1.1 and SelectScale 0.5 the factor t is 1.05.
            var t = Mathf.Lerp(1.0f, CardGameSetup.Setup.SelectionScale, this.SelectScale);
            // The final size multiplies the world, local and theme layers with the selection
            // factor, and z is held at 1.
            this.transform.localScale = new Vector3(this.WorldScale.x * this.LocalScale.x * this.ThemeScale.x * t, this.WorldScale.y * this.LocalScale.y * this.ThemeScale.y * t, 1);
        }

        public Vector2 TransformLocalToWorldPoint(Vector2 p)
        {
            // Rotates p by the combined rotation and then offsets it by the combined position, the
            // same sum UpdateTransform uses but kept in playground space; p (1,0) at a total
            // rotation of 90 and position (0,0) gives (0,1).
            return this.WorldPosition + this.LocalPosition + (Vector2)(Quaternion.Euler(0.0f, 0.0f, this.WorldRotation + this.LocalRotation) * p);
        }

        public bool IsHeart
        {
            // Suit is tested as bit flags, so a Suit value with several bits set reports true for
            // each of them.
            get { return (this.Suit & Suit.Heart) == Suit.Heart; }
        }

        public bool IsDiamond
        {
            get { return (this.Suit & Suit.Diamond) == Suit.Diamond; }
        }

        public bool IsClub
        {
            get { return (this.Suit & Suit.Club) == Suit.Club; }
        }

        public bool IsSpade
        {
            get { return (this.Suit & Suit.Spade) == Suit.Spade; }
        }

        public bool IsRed
        {
            get { return this.IsHeart || this.IsDiamond; }
        }

        public bool IsBlack
        {
            get { return this.IsClub || this.IsSpade; }
        }

        public bool IsEven
        {
            // Tests the lowest bit of Rank: rank 12 is even and rank 7 is odd.
            get { return (this.Rank & 1) != 1; }
        }

        public bool IsOdd
        {
            get { return (this.Rank & 1) == 1; }
        }

        public bool Effect
        {
            get;
            set;
        }

        public Color Color
        {
            get { return this.spriteRenderer.color; }
            set { this.spriteRenderer.color = value; }
        }

        [SerializeField]
        private CardTurnState state = CardTurnState.Open;
        public CardTurnState State
        {
            get
            {
                // The getter ignores the stored field and derives Open or Close from the flip
                // angle: a turn strictly between 90 and 270 shows the back, so 90 reads Open and
                // 180 reads Close.
                var ft = ((this.turn > 90) && (this.turn < 270)) ? CardTurnState.Close : CardTurnState.Open;
                return ft;
            }
            set
            {
                this.state = value;
                // Before Awake there is no renderer and only the field changes; otherwise Open and
                // Close swap sprite and theme scale and snap Turn to 0 or 180, while any other
                // state changes neither.
                if (this.spriteRenderer != null)
                {
                    if (this.state == CardTurnState.Open)
                    {
                        this.Sprite      = ThemeManager.Instance.GetCardFrontTheme(this.Suit, this.Rank);
                        this.ThemeScale  = ThemeManager.Instance.CardFrontScale;
                        this.Turn = 0;
                    }
                    if (this.state == CardTurnState.Close)
                    {
                        this.Sprite      = ThemeManager.Instance.GetCardBackTheme();
                        this.ThemeScale  = ThemeManager.Instance.CardBackScale;
                        this.Turn = 180;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the stored state, not the angle, so the in-between Opening and Closing states are
        /// covered too.
        /// </summary>
        public void UpdateScale()
        {
            if ((this.state == CardTurnState.Open) || (this.state == CardTurnState.Opening))
            {
                this.ThemeScale = ThemeManager.Instance.CardFrontScale;
            }
            if ((this.state == CardTurnState.Close) || (this.state == CardTurnState.Closing))
            {
                this.ThemeScale = ThemeManager.Instance.CardBackScale;
            }
        }

        private float turn;

        public float Turn
        {
            get { return this.turn; }
            set
            {
                // An unchanged angle is skipped, leaving sprite and shader as they are; otherwise
                // the new angle decides front or back through State, and the angle goes to the
                // material's _Turn property.
                if (value != this.turn)
                {
                    this.turn = value;
                    var l = State == CardTurnState.Open ? ThemeManager.Instance.GetCardFrontTheme(this.Suit, this.Rank) : ThemeManager.Instance.GetCardBackTheme();
                    if (this.Sprite != l)
                    {
                        this.Sprite = l;
                    }
                    this.material.SetFloat("_Turn", value);
                }
            }
        }

        public Sprite FrontSprite
        {
            get { return ThemeManager.Instance.GetCardFrontTheme(this.Suit, this.Rank); }
        }

        public void SetupTheme()
        {
            // Picks the face for the angle-derived state from the current theme; ThemeScale is
            // left alone here, and UpdateScale sets it from the stored state.
            var s = State == CardTurnState.Open ? ThemeManager.Instance.GetCardFrontTheme(this.Suit, this.Rank) : ThemeManager.Instance.GetCardBackTheme();
            if (this.Sprite != s)
            {
                this.Sprite = s;
            }
        }

        public int SortingOrder
        {
            get { return this.spriteRenderer.sortingOrder; }
            set { this.spriteRenderer.sortingOrder = value; }
        }

        public bool Draw
        {
            get { return this.spriteRenderer.enabled; }
            set
            {
                this.spriteRenderer.enabled = value;
            }
        }

        public bool ShadowDraw
        {
            // Reads false and ignores writes when the card has no Shadow child.
            get { return this.shadow != null ? this.shadow.Draw : false; }
            set
            {
                if (this.shadow != null)
                {
                    this.shadow.Draw = value;
                }
            }
        }

        public float timeScale;

        public Sprite Sprite
        {
            get { return this.spriteRenderer.sprite; }
            set
            {
                this.spriteRenderer.sprite = value;
            }
        }

        public float distScale = 0;

        public Vector2 Bounds
        {
            get { return this.spriteRenderer.bounds.size; }
        }

        public bool TouchEnabled
        {
            get
            {
                return this.boxCollider.enabled;
            }
            set
            {
                this.boxCollider.enabled = value;
            }
        }

        private Material material;

        private SpriteRenderer spriteRenderer;
        private BoxCollider2D boxCollider;

        private void Awake()
        {
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            this.boxCollider = this.GetComponent<BoxCollider2D>();
            // Reading .material gives this renderer its own material instance, so the _Turn value
            // set in Turn affects only this card.
            this.material = this.spriteRenderer.material;
            // The shadow child may be absent, which ShadowDraw allows for.
            this.shadow = GetComponentInChildren<Shadow>();
        }

        /// <summary>
        /// CardManager assigns this when the card is registered; it stays -1 until then.
        /// </summary>
        public int cardId = -1;

        public JSON ToJson()
        {
            // State is written from the angle-derived getter as an integer.
            return new JSON
            {
                ["cId"] = this.cardId,
                ["State"] = (int)this.State
            };
        }

        public bool DoUpdateSelectScale = true;

        public void UpdateSelectScale(float delta)
        {
            if (this.DoUpdateSelectScale)
            {
                // While selected, the blend rises by delta/SelectionScaleTime per call, and
                // distance from TargetPosition can hold it higher: with SelectionScaleDistance 20
                // a card 10 units away stays at least at 0.5. A deselected card only shrinks over
                // time.
                if (this.Selected)
                {
                    // With SelectionScaleTime 0.2 and delta 0.05 each call adds 0.25, so full size
                    // is reached after four calls.
                    var t1 = Mathf.Clamp01(this.SelectScale + (1.0f / CardGameSetup.Setup.SelectionScaleTime * delta));
                    var t2 = Mathf.Clamp01((this.WorldPosition - this.TargetPosition).magnitude / CardGameSetup.Setup.SelectionScaleDistance);
                    this.selectScale = Mathf.Max(t1, t2);
                }
                else
                {
                    var t1 = Mathf.Clamp01(this.SelectScale - (1.0f / CardGameSetup.Setup.SelectionScaleTime * delta));
                    var t2 = 0.0f;
                    this.selectScale = Mathf.Max(t1, t2);
                }
            }
        }

        public void UpdateState(float deltaTime)
        {
            // Does nothing until a CardGameSetup has registered itself, since both steps read its
            // settings; the transform is written before the blend advances, so a new scale shows
            // on the next call.
            if (CardGameSetup.Setup != null)
            {
                this.UpdateTransform();
                this.UpdateSelectScale(deltaTime);
            }
        }

        public void UpdateShadowState(float deltaTime)
        {
            this.shadow.UpdateState(deltaTime);
        }

        /// <summary>
        /// Shared by every card; handlers run in the order they were added, and a handler added
        /// twice runs twice per event.
        /// </summary>
        private static List<ICardInputHandler> inputHandlers = new List<ICardInputHandler>();
        public static void AddInputHandler(ICardInputHandler handler)
        {
            if (handler != null)
            {
                inputHandlers.Add(handler);
            }
        }

        public static void RemoveInputHandler(ICardInputHandler handler)
        {
            if (handler != null)
            {
                inputHandlers.Remove(handler);
            }
        }

        public static void ReleaseInputHandlers()
        {
            inputHandlers.Clear();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                // Only drag start and click check IsInputAllowed; drag, drag end and drop reach
                // every handler.
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].DragBegan(this, eventData);
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                inputHandlers[i].DragEnded(this, eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                inputHandlers[i].Drag(this, eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    // A handler that takes the click as a deal request on this card's deck
                    // (returns true) does not also get Click for it.
                    if (!inputHandlers[i].DealMore(this.CurrDeck, eventData))
                        inputHandlers[i].Click(this, eventData);
                }
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                inputHandlers[i].Drop(this, eventData);
            }
        }

        public override string ToString()
        {
            // A heart queen face up gives text such as "Heart 12 (Open)".
            var value = this.Suit.ToString() + " " + this.Rank.ToString() + " (" + this.State.ToString() + ")";
            return value;
        }
    }
}
