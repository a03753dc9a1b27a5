/*
 * Places a card table's decks on a grid fitted to this UI rect and relays pointer input to
 * registered handlers. Awake keeps only the layouts whose aspect range contains the current screen
 * aspect, restores the chosen layout index from PlayerPrefs and subscribes to orientation changes.
 * SetupLayout rebuilds the rect's world bounds, fits a Colums×Rows grid inside them, derives one
 * uniform deck scale and moves each named deck to its cell. It runs on the first two Update
 * frames, after each orientation change, and when a layout switch overlay reaches its midpoint.
 * Click, drag and drop events go to a static handler list that all Tableau instances share.
 */
using System.Collections.Generic;
using CyveTix.Game.UI;
using RSG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class Tableau : MonoBehaviour, IPointerClickHandler, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Every candidate layout; Awake copies into validLayouts only those whose
        /// MinAspectRatio..MaxAspectRatio range contains the current Aspect.
        /// </summary>
        [Header("Tableau Layouts")]
        public TableauLayout[] layouts;

        [Header("Active Layout")]
        public TableauLayout Layout;

        [Header("Layout PlayPrefs Key")]
        [Tooltip("Key name for your latest selected layout")]
        public string LayoutName;
        public TableauLayoutSwitch switchPrefab;
        /// <summary>
        /// LayoutIndex indexes this filtered array, not layouts, so the stored index refers to a
        /// position among the aspect-valid layouts.
        /// </summary>
        private TableauLayout[] validLayouts;

        private Deck[] decks;

        private RectTransform rt;
        /// <summary>
        /// Filled with the rect's four world-space corners by BuildCorners.
        /// </summary>
        public Vector3[] corners = new Vector3[4];
        /// <summary>
        /// Axis-aligned world bounds of corners, then multiplied by CellScale in CalculateGrid;
        /// GridWidth and GridHeight read these scaled values.
        /// </summary>
        public Vector2 minCorner, maxCorner;
        /// <summary>
        /// World size of a single cell, not of the whole grid.
        /// </summary>
        public Vector2 GridSize;
        public Vector2 GridScale = Vector2.one;
        /// <summary>
        /// GridOrigin is the centre of the scaled bounds; GridCorner is the top corner of column 0,
        /// from which rows step downward.
        /// </summary>
        public Vector2 GridOrigin, GridCorner;

        private bool initialized;

        public static Tableau Instance { get; private set; }

        /// <summary>
        /// Every get and set goes straight to PlayerPrefs, so the value persists between sessions;
        /// it defaults to 0 when the key is absent.
        /// </summary>
        private int LayoutIndex
        {
            get { return PlayerPrefs.GetInt(LayoutName, 0); }
            set { PlayerPrefs.SetInt(LayoutName, value); }
        }

        public float GridWidth
        {
            get
            {
                return maxCorner.x - minCorner.x;
            }
        }

        public float GridHeight
        {
            get
            {
                return maxCorner.y - minCorner.y;
            }
        }

        public int Aspect
        {
            get
            {
                // Truncated ten-times width/height ratio: 1920×1080 gives 17.77, stored as 17.
                return (int)(10f * Screen.width / Screen.height);
            }
        }

        /// <summary>
        /// Static, so handlers registered once receive events from whichever Tableau raises them
        /// until removed or released.
        /// </summary>
        private static List<IBaseInputHandler> inputHandlers = new List<IBaseInputHandler>();

        public static bool Initialized
        {
            get { return Instance != null ? Instance.initialized : false; }
        }

        /// <summary>
        /// Null is ignored; the same handler added twice is called twice per event.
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
                // List.Remove drops only the first matching entry.
                inputHandlers.Remove(handler);
            }
        }

        public static void ReleaseInputHandlers()
        {
            inputHandlers.Clear();
        }

        /// <summary>
        /// Each event handler walks the list in registration order and asks each handler separately
        /// whether input is allowed, so one blocked handler does not stop the others.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            for (var index = 0; index < inputHandlers.Count; index++)
            {
                if (inputHandlers[index].IsInputAllowed())
                {
                    inputHandlers[index].DragBegan(this, eventData);
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            for (var index = 0; index < inputHandlers.Count; index++)
            {
                if (inputHandlers[index].IsInputAllowed())
                {
                    inputHandlers[index].DragEnded(this, eventData);
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            for (var index = 0; index < inputHandlers.Count; index++)
            {
                if (inputHandlers[index].IsInputAllowed())
                {
                    inputHandlers[index].Drag(this, eventData);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            for (var index = 0; index < inputHandlers.Count; index++)
            {
                if (inputHandlers[index].IsInputAllowed())
                {
                    inputHandlers[index].Click(this, eventData);
                }
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            for (var index = 0; index < inputHandlers.Count; index++)
            {
                if (inputHandlers[index].IsInputAllowed())
                {
                    inputHandlers[index].Drop(this, eventData);
                }
            }
        }

        private void Awake()
        {
            // The most recently awakened Tableau becomes Instance.
            Instance = this;
            rt = GetComponent<RectTransform>();
            validLayouts = FindValidLayouts();
            if (validLayouts.Length > 0)
            {
                // A stored index can exceed the filtered count when the screen aspect changed,
                // e.g. index 2 saved with three valid layouts but only two valid now; it is reset
                // to 0.
                if (LayoutIndex >= validLayouts.Length)
                {
                    LayoutIndex = 0;
                }
                Layout = validLayouts[LayoutIndex];

            }
            else
            {
                Debug.LogError("Not enough valid layouts defined.");
            }

            // With a single valid layout there is nothing to cycle to, so the object named
            // LayoutChangeMenu is deactivated.
            if (validLayouts.Length == 1)
            {
                var root = GameObject.Find("LayoutChangeMenu");
                if (root != null)
                {
                    root.SetActive(false);
                }
            }

            // Unsubscribed in OnDestroy so the static event does not keep calling a destroyed
            // tableau.
            UIRectTransformSetup.OrientationChanged += UIRectTransformSetup_OrientationChanged;
        }

        private void OnDestroy()
        {
            UIRectTransformSetup.OrientationChanged -= UIRectTransformSetup_OrientationChanged;
        }

        private void UIRectTransformSetup_OrientationChanged(ScreenOrientation orientation)
        {
            Setup();
        }

        private bool IsValidLayoutAspect(TableauLayout layout)
        {
            // Both bounds are inclusive: a layout with range 17..17 accepts Aspect 17.
            if (Aspect < layout.MinAspectRatio) return false;
            if (Aspect > layout.MaxAspectRatio) return false;
            return true;
        }

        private TableauLayout[] FindValidLayouts()
        {
            var validLayouts = new List<TableauLayout>();
            for (var n = 0; n < layouts.Length; n++)
            {
                var layout = layouts[n];
                if (IsValidLayoutAspect(layout))
                {
                    validLayouts.Add(layout);
                }
            }

            return validLayouts.ToArray();
        }

        /// <summary>
        /// Switches to the next valid layout behind a fade overlay; the layout change itself is
        /// deferred to the overlay's callback.
        /// </summary>
        public void ChangeNextLayout()
        {
            SoundPlayer.PlaySound(0);

            if (validLayouts.Length > 1)
            {
                var layoutSwitch = Instantiate(switchPrefab);
                var switchSize = layoutSwitch.Size;
                // Scales the overlay to cover 1.5 times the rect: rect 1000×600 with a 10×6 sprite
                // gives (100, 100) × 1.5 = (150, 150).
                var changeSize = new Vector2(rt.rect.size.x / switchSize.x, rt.rect.size.y / switchSize.y) * 1.5f;
                layoutSwitch.Show(changeSize, () =>
                {
                    // Wraps around: with three valid layouts, index 2 becomes 0.
                    LayoutIndex = (LayoutIndex + 1) % validLayouts.Length;
                    Layout = validLayouts[LayoutIndex];

                    SetupLayout(Layout);

                    // After repositioning, every Deck in the scene recomputes its shape.
                    var decks = FindObjectsOfType<Deck>();
                    foreach (var deck in decks)
                    {
                        deck.ResetShape();
                    }
                });
            }
        }

        /// <summary>
        /// Re-reads the RectTransform each time so the bounds follow the rect's current size and
        /// orientation.
        /// </summary>
        private void BuildCorners()
        {
            rt = this.GetComponent<RectTransform>();
            rt.GetWorldCorners(corners);

            // Seeded with extreme values so the first corner always replaces them; taking min and
            // max over all four corners gives an axis-aligned box even if the rect is rotated.
            minCorner = new Vector2(float.MaxValue, float.MaxValue);
            maxCorner = new Vector2(float.MinValue, float.MinValue);

            for (var n = 0; n < corners.Length; n++)
            {
                minCorner = Vector2.Min(minCorner, corners[n]);
                maxCorner = Vector2.Max(maxCorner, corners[n]);
            }
        }

        /// <summary>
        /// Must follow BuildCorners, because it multiplies minCorner and maxCorner in place;
        /// running it twice on the same corners would apply CellScale twice. The multiplication
        /// scales about the world origin, not the rect centre.
        /// </summary>
        private void CalculateGrid(TableauLayout layout)
        {
            /// apply the cell scale to our corners
            minCorner *= layout.CellScale;
            maxCorner *= layout.CellScale;

            /// FIND THE SIZE of the layout rect in world
            GridOrigin = (minCorner + maxCorner) / 2;
            var gridArea = new Vector2(maxCorner.x - minCorner.x, maxCorner.y - minCorner.y);
            var gridSize = new Vector2(layout.CellSize.x * layout.Colums, layout.CellSize.y * layout.Rows);
            // The smaller ratio keeps every cell inside the area at CellSize's proportions. Area
            // 20×10, 4×2 cells of (1, 1.5): gridSize (4, 3), ratios (5, 3.33), ratio 3.33,
            // GridSize (3.33, 5). A zero Colums or Rows makes that ratio infinite, so the other
            // axis decides.
            var ratios = new Vector2(gridArea.x / gridSize.x, gridArea.y / gridSize.y);
            var ratio = Mathf.Min(ratios.x, ratios.y);
            GridSize = layout.CellSize * ratio;

            /// Adjust the starting point based on our anchor information
            var adjusted = new Vector2(GridSize.x * layout.Colums, GridSize.y * layout.Rows);
            // The anchor fixes where the whole grid sits inside the bounds. With the example above
            // and MiddleCenter, the grid spans 13.33×10 and GridCorner is (origin.x − 6.67,
            // origin.y + 5).
            switch (layout.Anchor)
            {
                case TableauLayout.GridAnchor.UpperLeft:
                    GridCorner = new Vector2(minCorner.x, maxCorner.y);
                    break;
                case TableauLayout.GridAnchor.UpperCenter:
                    GridCorner = new Vector2(GridOrigin.x - (adjusted.x / 2), maxCorner.y);
                    break;
                case TableauLayout.GridAnchor.UpperRight:
                    GridCorner = new Vector2(maxCorner.x - adjusted.x, maxCorner.y);
                    break;
                case TableauLayout.GridAnchor.MiddleLeft:
                    GridCorner = new Vector2(minCorner.x, GridOrigin.y + (adjusted.y / 2));
                    break;
                case TableauLayout.GridAnchor.MiddleCenter:
                    GridCorner = new Vector2(GridOrigin.x - (adjusted.x / 2), GridOrigin.y + (adjusted.y / 2));
                    break;
                case TableauLayout.GridAnchor.MiddleRight:
                    GridCorner = new Vector2(maxCorner.x - adjusted.x, GridOrigin.y + (adjusted.y / 2));
                    break;
                case TableauLayout.GridAnchor.LowerLeft:
                    GridCorner = new Vector2(minCorner.x, minCorner.y + adjusted.y);
                    break;
                case TableauLayout.GridAnchor.LowerCenter:
                    GridCorner = new Vector2(GridOrigin.x - (adjusted.x / 2), minCorner.y + adjusted.y);
                    break;
                case TableauLayout.GridAnchor.LowerRight:
                    GridCorner = new Vector2(maxCorner.x - adjusted.x, minCorner.y + adjusted.y);
                    break;
            }

            if (GameControlSettings.LeftHand)
            {
                // Mirrors the corner across GridOrigin.x, so a corner 6.67 left of centre moves
                // 6.67 right of it; the position helpers then step columns leftward.
                GridCorner.x = (GridOrigin.x - GridCorner.x) + GridOrigin.x;
            }

        }

        /// <summary>
        /// Returns the scale at which the first Deck found fits inside a cell after GridMargin.
        /// With no Deck, bounds stay (1, 1).
        /// </summary>
        private float CalculateDeckScale()
        {
            var bounds = Vector2.one;
            var deckSize = FindObjectOfType<Deck>();
            if (deckSize != null)
            {
                bounds = deckSize.ColliderSize;
                // A collider size under 1 on either axis is replaced by fixed fallback bounds.
                if (bounds.x < 1 || bounds.y < 1)
                {
                    bounds = new Vector2(128, 84);
                }
            }

            // GridMargin is a fraction of the cell: 0.1 with GridSize (3, 4) gives (2.7, 3.6);
            // with bounds (2, 2) the scale is min(1.35, 1.8) = 1.35.
            var adjusted = GridSize - (GridSize * Layout.GridMargin);
            var scaleX = adjusted.x / bounds.x;
            var scaleY = adjusted.y / bounds.y;

            return Mathf.Min(scaleX, scaleY);
        }

        private Vector2 GridWorldPosition(int col, int row)
        {
            // Column and row are clamped to 0..100; a negative column lands in column 0.
            col = Mathf.Clamp(col, 0, 100);
            row = Mathf.Clamp(row, 0, 100);
            if (GameControlSettings.LeftHand)
            {
                return new Vector2(GridCorner.x - (col * GridSize.x), GridCorner.y - (row * GridSize.y));
            }
            return new Vector2(GridCorner.x + (col * GridSize.x), GridCorner.y - (row * GridSize.y));
        }

        /// <summary>
        /// Unclamped version taking fractional cell coordinates; y always grows downward and x
        /// follows the hand setting.
        /// </summary>
        public Vector2 GetGridWorldPosition(Vector2 p)
        {
            if (GameControlSettings.LeftHand)
            {
                return new Vector2(GridCorner.x - (p.x * GridSize.x), GridCorner.y - (p.y * GridSize.y));
            }
            return new Vector2(GridCorner.x + (p.x * GridSize.x), GridCorner.y - (p.y * GridSize.y));
        }

        /// <summary>
        /// Offset in cell units without the grid corner, so it can be added to any position; (1, 1)
        /// gives (GridSize.x, −GridSize.y), or negated x for left hand.
        /// </summary>
        public Vector2 GetGridOffset(Vector2 p)
        {
            if (GameControlSettings.LeftHand)
            {
                return new Vector2(-p.x * GridSize.x, -p.y * GridSize.y);
            }
            return new Vector2(p.x * GridSize.x, -p.y * GridSize.y);
        }

        /// <summary>
        /// Clamps to the rect's world bounds; before Awake, while rt is null, the position is
        /// returned unchanged.
        /// </summary>
        public Vector2 ClipToBounds(Vector2 pos)
        {
            if (rt != null)
            {
                var min = rt.TransformPoint(rt.rect.xMin, rt.rect.yMin, 0);
                var max = rt.TransformPoint(rt.rect.xMax, rt.rect.yMax, 0);
                pos.x = Mathf.Clamp(pos.x, min.x, max.x);
                pos.y = Mathf.Clamp(pos.y, min.y, max.y);
            }
            return pos;
        }

        public void Setup()
        {
            SetupLayout(Layout);
        }

        /// <summary>
        /// Order matters: corners, then grid, then deck scale, which reads GridSize. A null layout
        /// leaves everything, including initialized, untouched.
        /// </summary>
        private void SetupLayout(TableauLayout layout)
        {
            if (layout != null)
            {
                BuildCorners();
                CalculateGrid(layout);

                var adjusted = CalculateDeckScale();
                // An infinite scale falls back to 1.
                if (float.IsInfinity(adjusted))
                {
                    adjusted = 1;
                }

                if (CardGameSetup.Setup != null)
                {
                    CardGameSetup.Setup.GameScale = adjusted;
                }
                else
                {
                    // Without CardGameSetup.Setup the game scale is not stored and decks get scale
                    // 1.
                    adjusted = 1;
                }

                if (CardGameSetup.Setup != null)
                {
                    // Card size is based on the cell shrunk by CardMargin, separately from the
                    // deck margin.
                    CardGameSystem.Theme.ThemeManager.Instance.CalculateCardScale(GridSize - (GridSize * layout.CardMargin));
                    CardManager.Instance.UpdateScale();
                }

                // Decks are matched by GameObject name; names with no matching object are skipped.
                foreach (var layoutDeck in layout.Decks)
                {
                    var target = GameObject.Find(layoutDeck.DeckName);
                    if (target != null)
                    {
                        var deck = target.GetComponent<Deck>();

                        // only the Layoutsettings on the GameManager in the scene are allowed to change the deck settings
                        if (CardGameSetup.Setup != null)
                        {
                            deck.SetupShadow(CardGameSystem.Theme.ThemeManager.Instance.CardBounds);

                            if (layoutDeck.ReplaceShapeData)
                            {
                                deck.SetupShape(layoutDeck);
                            }
                            deck.Draw = layoutDeck.DeckEnabled;
                            deck.DrawMark = layoutDeck.MarkEnabled;
                            deck.DrawShadow = layoutDeck.ShadowEnabled;
                        }

                        deck.LocalScale = adjusted;
                        // Final position is the cell's corner plus the deck's own Offset and the
                        // layout-wide LayoutOffset, both in cell units.
                        deck.transform.position = GridWorldPosition(layoutDeck.Column, layoutDeck.Row)
                            + GetGridOffset(layoutDeck.Offset)
                            + GetGridOffset(layout.LayoutOffset);

                        // Rotation is applied whether or not ReplaceShapeData is set.
                        deck.transform.rotation = Quaternion.Euler(0, 0, layoutDeck.Rotation);
                    }
                }

                // Read through the static Initialized property.
                initialized = true;
            }
        }

        private int count;
        /// <summary>
        /// Runs SetupLayout on the first two frames only; later layout passes come from orientation
        /// changes and layout switches.
        /// </summary>
        private void Update()
        {
            if (count < 2)
            {
                count++;

                SetupLayout(Layout);
            }
        }
    }
}
