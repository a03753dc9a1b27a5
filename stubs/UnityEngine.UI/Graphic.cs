// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast target are kept;
// nothing is drawn (OnPopulateMesh builds the quad that Unity would draw for the rect).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        Color m_Color = Color.white;
        [SerializeField]
        bool m_RaycastTarget = true;

        protected static Texture2D s_WhiteTexture
        {
            get { return Texture2D.whiteTexture; }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Texture mainTexture
        {
            get { return s_WhiteTexture; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer found = GetComponent<CanvasRenderer>();
                return found != null ? found : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        // Nothing is drawn, so there is no mesh or material to rebuild.
        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetLayoutDirty()
        {
            if (rectTransform != null)
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // Uses the raw rect, not the pixel-adjusted rect that Unity's Graphic takes, so the
            // corners are never snapped to pixels.
            Rect r = rectTransform.rect;
            var corners = new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) };
            var quad = new UIVertex[4];
            for (int i = 0; i < 4; i++)
            {
                quad[i] = UIVertex.simpleVert;
                quad[i].position = corners[i];
                quad[i].color = color;
                quad[i].uv0 = new Vector2(i < 2 ? 0f : 1f, i == 1 || i == 2 ? 1f : 0f);
            }
            vh.Clear();
            vh.AddUIVertexQuad(quad);
        }

        protected override void OnEnable()
        {
            // Unlike Unity, enabling does not register the graphic with its canvas.
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            SetLayoutDirty();
        }
    }

    /// <summary>
    /// Empty here; Unity's MaskableGraphic adds masking, stencil materials and RectMask2D clipping.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
