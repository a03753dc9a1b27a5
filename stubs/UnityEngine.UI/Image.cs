// Stand-in for Unity's UnityEngine.UI.Image: the sprite and how it is drawn are kept; its layout size is the
// sprite's size, as in Unity (nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Type m_Type = Type.Simple;
        [SerializeField]
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        public override Texture mainTexture
        {
            // Without a sprite, Unity first tries the material's main texture; here the white
            // texture is always used.
            get { return m_Sprite != null ? m_Sprite.texture : s_WhiteTexture; }
        }

        // The sprite's size in UI units, against Unity's default reference of 100 pixels per unit.
        float SpriteSize(int axis)
        {
            if (m_Sprite == null)
                return 0f;
            float scale = m_Sprite.pixelsPerUnit > 0f ? 100f / m_Sprite.pixelsPerUnit : 1f;
            return (axis == 0 ? m_Sprite.rect.width : m_Sprite.rect.height) * scale;
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth { get { return 0f; } }
        /// <summary>
        /// Type is ignored here; for Sliced and Tiled, Unity's preferred size is the sprite's
        /// border size.
        /// </summary>
        public virtual float preferredWidth { get { return SpriteSize(0); } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float preferredHeight { get { return SpriteSize(1); } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
    }
}
