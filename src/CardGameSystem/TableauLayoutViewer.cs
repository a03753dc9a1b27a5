/*
 * Lays out a card tableau inside this object's RectTransform. It takes the rectangle's world
 * corners and fits a grid of layout.Colums by layout.Rows cells into it, keeping the cells'
 * aspect. It then places the grid's top-left corner according to the layout's anchor. Finally it
 * creates one deckPrefab per LayoutDeck, scaled to a cell and placed on its cell plus offsets.
 * BuildCorners, CalculateGrid and the scale step must run in that order, because each reads fields
 * the one before wrote. Rows grow downward: every row step subtracts GridSize.y.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class TableauLayoutViewer : MonoBehaviour
    {
        public TableauLayoutDeck deckPrefab;

        public TableauLayout Layout;
       
        private RectTransform rt;
       
        /// <summary>
        /// Filled by GetWorldCorners with the rectangle's four world-space corners; minCorner and
        /// maxCorner are their per-axis bounds.
        /// </summary>
        public Vector3[] corners = new Vector3[4];
        public Vector2 minCorner;

        public Vector2 maxCorner;        
        public Vector2 GridScale = Vector2.one;
        public Vector2 GridSize;
        public Vector2 GridOrigin;
        public Vector2 GridCorner;

        private int count = 0;

       

        void BuildCorners()
        {
            rt = GetComponent<RectTransform>();

            rt.GetWorldCorners(corners);
            // Starting at the extreme float values lets the first corner replace both bounds, so
            // the loop needs no special first case.
            minCorner = new Vector2(float.MaxValue, float.MaxValue);
            maxCorner = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < corners.Length; i++)
            {
                minCorner = Vector2.Min(minCorner, corners[i]);
                maxCorner = Vector2.Max(maxCorner, corners[i]);
            }
        }

        float CalculateScale(Vector2 size)
        {
            // Ratio of a grid cell to the deck prefab on each axis; taking the smaller keeps the
            // deck inside the cell on both axes. Example: GridSize (100,150) and size (84,128)
            // give 1.19 and 1.17, so the result is 1.17.
            float sx = GridSize.x/size.x;
            float sy = GridSize.y/size.y;
            return Mathf.Min(sx,sy);
        }
        public void Setup(TableauLayout layout)
        {
            BuildCorners();
            CalculateGrid(layout);
            // The 0.95 factor shrinks each deck to 95% of the cell-fitting scale, leaving a gap
            // between neighbours.
            float scale = CalculateScale(deckPrefab.Size) * .95f;
            

            foreach (LayoutDeck d in layout.Decks)
            {
                TableauLayoutDeck newDeck = Instantiate(deckPrefab);

                newDeck.transform.localScale = new Vector3(scale, scale, scale);
                // Position is the cell's top-left, plus the deck's own offset in cells, plus the
                // layout-wide offset in cells. Y offsets are negated to match downward rows.
                // Example: GridSize (100,150) and d.Offset (0.5,0.5) add (50,-75).
                newDeck.transform.position = GridWorldPosition(d.Column, d.Row)  +
                    new Vector2(d.Offset.x * GridSize.x, d.Offset.y * -GridSize.y) +
                    new Vector2(layout.LayoutOffset.x * GridSize.x, layout.LayoutOffset.y * -GridSize.y);
                // A fixed shift of 20 world units down is applied to every deck after the grid
                // position.
                newDeck.transform.position += new Vector3(0, -20, 0);
               newDeck.transform.rotation = Quaternion.Euler(0, 0, d.Rotation);
            }
        }

        void CalculateGrid(TableauLayout layout)
        {
            GridOrigin = (minCorner + maxCorner) / 2;
            Vector2 canvasDims = new Vector2(maxCorner.x - minCorner.x, maxCorner.y - minCorner.y);
            // Size of the whole layout in CellSize units; the ratio to the canvas size gives the
            // uniform grid scale. Example: canvas 1000x600 and 8x4 cells of (100,150) give
            // layoutDims 800x600. The scale is (1.25,1), so min is 1 and 200 units of width are
            // spare.
            Vector2 layoutDims = new Vector2(layout.CellSize.x * layout.Colums, layout.CellSize.y * layout.Rows);
            Vector2 scale = new Vector2(canvasDims.x / layoutDims.x, canvasDims.y / layoutDims.y);

            float gridscale = Mathf.Min(scale.x,scale.y);
            GridSize = layout.CellSize * gridscale;
            Vector2 gridDims = new Vector2(GridSize.x * layout.Colums, GridSize.y * layout.Rows);

            // GridCorner is the grid's top-left. The anchor decides where the spare space from the
            // min-scale fit goes: left and right choose an edge, and center splits it around
            // GridOrigin. Lower anchors add gridDims.y because the corner is the top edge. An
            // anchor that matches no case leaves GridCorner unchanged.
            switch (layout.Anchor)
            {
                case TableauLayout.GridAnchor.UpperLeft: GridCorner = new Vector2(minCorner.x, maxCorner.y); break;
                case TableauLayout.GridAnchor.UpperCenter: GridCorner = new Vector2(GridOrigin.x - gridDims.x / 2, maxCorner.y); break;
                case TableauLayout.GridAnchor.UpperRight: GridCorner = new Vector2(maxCorner.x - gridDims.x, maxCorner.y); break;

                case TableauLayout.GridAnchor.MiddleLeft: GridCorner = new Vector2(minCorner.x, GridOrigin.y + gridDims.y / 2); break;
                case TableauLayout.GridAnchor.MiddleCenter: GridCorner = new Vector2(GridOrigin.x - gridDims.x / 2, GridOrigin.y + gridDims.y / 2); break;
                case TableauLayout.GridAnchor.MiddleRight: GridCorner = new Vector2(maxCorner.x - gridDims.x, GridOrigin.y + gridDims.y / 2); break;

                case TableauLayout.GridAnchor.LowerLeft: GridCorner = new Vector2(minCorner.x, minCorner.y + gridDims.y); break;
                case TableauLayout.GridAnchor.LowerCenter: GridCorner = new Vector2(GridOrigin.x - gridDims.x / 2, minCorner.y + gridDims.y); break;
                case TableauLayout.GridAnchor.LowerRight: GridCorner = new Vector2(maxCorner.x - gridDims.x, minCorner.y + gridDims.y); break;
            }
        }

        Vector2 GridWorldPosition(int col, int row)
        {
            // Column and row are clamped to 0..100 here only; GetGridWorldPosition takes
            // fractional, unclamped cell coordinates.
            col = Mathf.Clamp(col, 0, 100);
            row = Mathf.Clamp(row, 0, 100);
            return new Vector2(GridCorner.x + col * GridSize.x, GridCorner.y - row * GridSize.y);
        }


        public Vector2 GetGridWorldPosition(Vector2 p)
        {
            return new Vector2(GridCorner.x + p.x * GridSize.x, GridCorner.y - p.y * GridSize.y);
        }

        public Vector2 GetGridOffset(Vector2 p)
        {
            return new Vector2(p.x * GridSize.x, -p.y * GridSize.y);
        }

        /// <summary>
        /// Setup runs only when count reaches 2, that is, on the second Update call; every later
        /// frame skips it, so the decks are created once.
        /// </summary>
        void Update()
        {
            count++;
            if (count == 2)
                Setup(Layout);
        }
    }
}
