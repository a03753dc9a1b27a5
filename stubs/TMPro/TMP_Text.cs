// Stand-in for TextMeshPro's TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro: keeps the text and its font
// material (colour, enabled... come from Graphic); no font, layout or rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                    return;
                m_text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        // The material the text is drawn with (TextMeshPro keeps it as the graphic's material).
        public virtual Material fontMaterial
        {
            get { return material; }
            set { material = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // The 3D text of TextMeshPro, drawn by the MeshRenderer beside it.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        // A 3D text is drawn by its MeshRenderer, under no canvas, so no graphic raycaster sees it.
        public TextMeshPro()
        {
            raycastTarget = false;
        }
    }
}
