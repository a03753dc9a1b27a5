// Stand-in for Unity's UnityEngine.UI.Text: keeps the string. Without fonts, its layout size is estimated from the
// characters: half the font size per character and the font size per line.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        protected string m_Text = "";
        [SerializeField]
        int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                m_Text = value ?? "";
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetAllDirty(); }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = Math.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }

        public virtual float preferredHeight
        {
            // Lines are counted only at '\n', while Unity's Text wraps to its rect's width by
            // default and also counts the lines that wrapping makes.
            get { return m_Text.Length == 0 ? 0f : m_Text.Split('\n').Length * m_FontSize; }
        }
    }
}
