/*
 * Sizes grid cells so that a fixed number of columns (when m_IsColumn is set) or of rows fills the
 * rect exactly. The other count comes from the child count. Each horizontal layout pass runs the
 * base pass first and then overwrites cellSize.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup
{
    [SerializeField] bool m_IsColumn = false;
    [SerializeField] int m_Column = 1;
    [SerializeField] int m_Row = 1;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        float parentWidth;
        float parentHeight;
        if (m_IsColumn == true)
        {
            parentWidth = m_Column;
            parentWidth = parentWidth <= 0 ? 1 : parentWidth;
            // The division is in float, so 5 children in 2 columns give 2.5, which rounds up to 3
            // rows. A count of 0 or less is treated as 1.
            parentHeight = Mathf.CeilToInt(transform.childCount / parentWidth);
        }
        else
        {
            parentHeight = m_Row;
            parentHeight = parentHeight <= 0 ? 1 : parentHeight;
            parentWidth = Mathf.CeilToInt(transform.childCount / parentHeight);
        }

        float cellWidth = (rectTransform.rect.height - (parentHeight - 1) * spacing.y - (padding.top + padding.bottom)) / parentHeight;
        float cellHeight = (rectTransform.rect.width - (parentWidth - 1) * spacing.x - (padding.right + padding.left)) / parentWidth;
        // cellHeight holds the share of the width and cellWidth the share of the height, so x gets
        // the width share and y the height share.
        Vector2 newCellSize = new Vector2(cellHeight, cellWidth);
        cellSize = newCellSize;
    }
}
