/*
 * Grid layout for the game area that picks a card scale and spacing to fit its rect, tracks the
 * grid's world-space geometry, and passes pointer events on to shared input handlers. Each layout
 * pass or rect resize first refreshes the cached cell positions and cell step, then searches for a
 * scale. That search writes cellSize, spacing, DeckColliderSize and the scale in CardGameSetup.
 * The last instance to run Awake becomes Instance, and the handler list is static, so every
 * instance shares it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace CardGameSystem
{
    /// <summary>
    /// HandGridと何が違う？
    /// HandGridはプレイヤーHandと相手Handがそれぞれいるが
    /// GameAreaGridは
    /// デッキ，通常エリア，インターセプトエリアがそれぞれそろってる配置
    /// 
    /// あと、スクロールの有無が違うかな
    /// （カード左右スクロールないよね）
    /// 
    /// デッキ・インターセプトは1つの列のみ
    /// 通常は複数列
    /// 
    /// 可動域の上限下限数千円はHandGridと一緒
    /// 
    /// card、deckの大きさ、mask、grid、bg、error、area(SendArea)の大きさはすべて同じにすること
    /// 
    /// カードサイズによってスペースサイズを変更し、大きさが等しくなるようにする
    /// </summary>


    public class GameAreaGrid : GridLayoutGroup,
        IPointerClickHandler,
        IDropHandler,
        IBeginDragHandler, 
        IDragHandler,
        IEndDragHandler
    {

        /// <summary>
        /// Height kept free below the cards. Only the vertical leftover in CalculateSpace subtracts
        /// it.
        /// </summary>
        public static int FreeBottomArea = 140;

        /// <summary>
        /// MinSpace is the leftover per gap that a scale must beat, and together with MaxSpace it
        /// bounds the final spacing.
        /// </summary>
        [SerializeField]
        public Vector2 MinSpace = Vector2.zero;

        [SerializeField]
        public Vector2 MaxSpace = new Vector2(20, 20);

        [SerializeField]
        public Vector2 CardSize = Vector2.zero;

        /// <summary>
        /// Row count for the vertical fit, used alongside constraintCount as the column count.
        /// </summary>
        [SerializeField]
        public int Rows = 1;

        /// <summary>
        /// World-space grid data, left at zero until UpdateTransforms finds enough children.
        /// </summary>
        Vector2 GridMin = Vector2.zero;
        Vector2 GridMax = Vector2.zero;
        Vector2 GridOrigin = Vector2.zero;
        Vector2 GridDirection = Vector2.zero;



        public static GameAreaGrid Instance { get; private set; }
        static List<IBaseInputHandler> inputHandlers = new List<IBaseInputHandler>();


        /// <summary>
        /// False when there is no Instance, and false until Instance has run one LateUpdate.
        /// </summary>
        public static bool Initialized { get { return Instance != null ? Instance.initialized : false; } }
        bool initialized;


        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }


        protected override void Start()
        {
            base.Start();
        }


        public Deck[] GetDecks()
        {
            return transform.GetComponentsInChildren<Deck>();
        }


        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();

            UpdateTransforms();
            CalculateGameScale();
        }
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            UpdateTransforms();
            CalculateGameScale();
        }

        /// <summary>
        /// Room left after the cards and padding at the given scale. The vertical value also takes
        /// off FreeBottomArea, and a negative value means the cards overflow.
        /// </summary>
        Vector2 CalculateSpace(float scale)
        {
            return new Vector2(rectTransform.rect.width - (CardSize.x * constraintCount * scale + padding.left + padding.right),
                    rectTransform.rect.height - (CardSize.y * Rows * scale + padding.top + padding.bottom + FreeBottomArea));
        }

        float CalculateWidth(float scale)
        {
            return CardSize.x * constraintCount * scale + spacing.x * (constraintCount - 1) + padding.left + padding.right;
        }

        float CalculateHeight(float scale)
        {
            return CardSize.y * constraintCount * scale + spacing.y * (Rows - 1) + padding.top + padding.bottom;
        }

        /// <summary>
        /// 最適なゲームスケールを算出する
        /// </summary>
        void CalculateGameScale()
        {
            float newScale = 1.5f;
            float roomX = 0;
            float roomY = 0;

            // どんどんスケールを下げて最適な位置を探す
            newScale = 1.5f;
            Vector2 roomSpace = Vector2.zero;
            // Tries scales from 1.5 downward in 0.1 steps and keeps the first one whose leftover
            // per gap beats MinSpace on both axes. If none fits, the loop runs out and newScale
            // ends one step below the last value tried, under 1, and that scale is still used.
            for (; newScale >= 1; newScale -= 0.1f)
            {
                roomSpace = CalculateSpace(newScale);
                // For example, with width 1000, CardSize.x 100, 5 columns, no padding and scale
                // 1.5, there is 1000 - 750 = 250 left, or 250 / 4 = 62.5 per gap. With a single
                // column or row the divisor is 0, and float division gives infinity or NaN.
                roomX = roomSpace.x / (constraintCount - 1);
                roomY = roomSpace.y / (Rows - 1);
                if (roomX > MinSpace.x && roomY > MinSpace.y)
                {
                    break;
                }
            }

            cellSize = CardSize * newScale;
            // The example's 62.5 is clamped to the default MaxSpace of 20, so room beyond MaxSpace
            // is not spread into the gaps.
            spacing = new Vector2(Mathf.Clamp(roomX, MinSpace.x, MaxSpace.x), Mathf.Clamp(roomY, MinSpace.y, MaxSpace.y));

            // When no CardGameSetup.Setup exists, the scale is used only here.
            if (CardGameSetup.Setup != null)
            {
                CardGameSetup.Setup.GameScale = newScale;
            }

            DeckColliderSize = cellSize;
        }


        /// <summary>
        /// Clamps a point into the world rectangle between GridMin and GridMax. Until
        /// UpdateTransforms has filled them, every point collapses to zero.
        /// </summary>
        public Vector2 ClampBorders(Vector2 p)
        {
            if (p.x < GridMin.x)
            {
                p.x = GridMin.x;
            }
            if (p.y < GridMin.y)
            {
                p.y = GridMin.y;
            }


            if (p.x > GridMax.x)
            {
                p.x = GridMax.x;
            }
            if (p.y > GridMax.y)
            {
                p.y = GridMax.y;
            }

            return p;
        }


        /// <summary>
        /// The first cell, the second cell and the first cell of the second row, used to measure
        /// the step between cells.
        /// </summary>
        RectTransform rt00;
        RectTransform rt10;
        RectTransform rt01;
        public Vector2 DeckColliderSize;

        void UpdateTransforms()
        {
            // Needs a fixed column count and at least one child beyond the first row, so that
            // GetChild(constraintCount) exists. Otherwise the cached values stay as they were.
            if (constraint == Constraint.FixedColumnCount && rectTransform.childCount > constraintCount)
            {
                // Half the rect size minus half a cell, measured from the local origin, then
                // converted to world space for GridMin and GridMax.
                Vector2 corners = new Vector2(rectTransform.rect.width / 2 - cellSize.x / 2, rectTransform.rect.height / 2 - cellSize.y / 2);
                Transform t00 = rectTransform.GetChild(0);
                Transform t10 = rectTransform.GetChild(1);
                Transform t01 = rectTransform.GetChild(constraintCount);

                rt00 = t00.GetComponent<RectTransform>();
                rt10 = t10.GetComponent<RectTransform>();
                rt01 = t01.GetComponent<RectTransform>();

                GridMin = rectTransform.TransformPoint(corners * -1);
                GridMax = rectTransform.TransformPoint(corners);
                GridOrigin = rt00.position;
                // World distance from the first cell to the next column in x and to the next row
                // in y. The y value is negative when the second row lies lower.
                GridDirection = new Vector2(rt10.position.x - rt00.position.x, rt01.position.y - rt00.position.y);
            }
        }


        /// <summary>
        /// ゲームエリア全体の座標系 真ん中を原点とした値を返す
        /// </summary>
        /// <returns>The grid world position.</returns>
        /// <param name="pos">Position.</param>
        public Vector2 GetGridWorldPosition(Vector2 pos)
        {
            UpdateTransforms();
            return new Vector2(GridDirection.x * pos.x, GridDirection.y * pos.y);

        }


        /// <summary>
        /// クリップするための一時的な座標
        /// GameAreaGridの座標をRectTransformの短形の枠内に収めるための物
        /// </summary>
        public Vector2 ClipToBounds(Vector2 pos)
        {
            Vector2 minPoint = rectTransform.TransformPoint(rectTransform.rect.xMin, rectTransform.rect.yMin, 0);
            Vector2 maxPoint = rectTransform.TransformPoint(rectTransform.rect.xMax, rectTransform.rect.yMax, 0);

            pos.x = Mathf.Clamp(pos.x, minPoint.x, maxPoint.x);
            pos.y = Mathf.Clamp(pos.y, minPoint.y, maxPoint.y);

            return pos;
        }


        /// <summary>
        /// Set after the first frame's Update, so Initialized is false until then.
        /// </summary>
        void LateUpdate()
        {
            initialized = true;
        }

        /// <summary>
        /// Null is ignored but duplicates are not, so a handler added twice receives each event
        /// twice.
        /// </summary>
        public static void AddInputHandler(IBaseInputHandler handler)
        {
            if (handler != null)
            {
                inputHandlers.Add(handler);
            }
        }



        public static void RemoveInputHandler(IBaseInputHandler handler)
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

        /// <summary>
        /// Raises the begin drag event.
        /// 
        /// ドラッグを開始したら
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBeginDrag(PointerEventData eventData)
        {

            // Each handler is asked IsInputAllowed on its own at event time, in the order it was
            // added. The other pointer callbacks below follow the same pattern.
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].DragBegan(this, eventData);
                }
            }
        }

        /// <summary>
        /// Raises the end drag event.
        /// 
        /// ドラッグを終了したら
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnEndDrag(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].DragEnded(this, eventData);
                }
            }

        }




        /// <summary>
        /// Raises the drag event.
        /// 
        /// ドラッグ中
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnDrag(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].Drag(this, eventData);
                }
            }

        }



        /// <summary>
        /// Raises the click event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].Click(this, eventData);
                }
            }
        }

        /// <summary>
        /// ドロップ先
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrop(PointerEventData eventData)
        {
            for (int i = 0; i < inputHandlers.Count; i++)
            {
                if (inputHandlers[i].IsInputAllowed())
                {
                    inputHandlers[i].Drop(this, eventData);
                }
            }
        }
    }
}
