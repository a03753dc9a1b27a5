// Stand-in for Unity's UnityEngine.UI.Shadow and Mask: the shadow keeps its settings; a Mask limits the
// raycasts of the graphics under it to its rect (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        [SerializeField]
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField]
        Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField]
        bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField]
        bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
