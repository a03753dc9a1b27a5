// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.UILineRenderer: keeps the points of a
// polyline in the rect's local space and its thickness; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField]
        Vector2[] m_points = new Vector2[0];

        public float LineThickness = 2f;

        // The array itself is kept: a caller that changes an element calls SetAllDirty afterwards.
        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                if (m_points == value)
                    return;
                m_points = value;
                SetAllDirty();
            }
        }
    }
}
