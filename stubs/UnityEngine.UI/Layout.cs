// Stand-in for Unity's UnityEngine.UI auto layout core (the layout interfaces, LayoutRebuilder) and the RectOffset
// and TextAnchor that layout groups use: sizes are gathered bottom up and set top down, horizontal then vertical, as
// in Unity. Unity rebuilds before drawing; here the layout components' Update runs the pending rebuilds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField]
        int m_Left;
        [SerializeField]
        int m_Right;
        [SerializeField]
        int m_Top;
        [SerializeField]
        int m_Bottom;

        /// <summary>
        /// Read-only here; Unity's RectOffset also has setters and a constructor taking all four
        /// values.
        /// </summary>
        public int left { get { return m_Left; } }
        public int right { get { return m_Right; } }
        public int top { get { return m_Top; } }
        public int bottom { get { return m_Bottom; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public class LayoutRebuilder
    {
        static readonly List<RectTransform> pending = new List<RectTransform>();
        static readonly List<KeyValuePair<RectTransform, int>> deferred = new List<KeyValuePair<RectTransform, int>>();
        static bool rebuilding;

        // Nothing is marked at the start (EngineLoop.Reset).
        internal static void Reset()
        {
            pending.Clear();
            deferred.Clear();
            rebuilding = false;
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Rebuild(layoutRoot);
        }

        // Marks the topmost enabled layout group above rect (or rect itself when it has a controller). A mark made
        // during a rebuild waits for the next frame, as Unity's layout components do.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
                return;
            if (rebuilding)
            {
                deferred.Add(new KeyValuePair<RectTransform, int>(rect, Time.frameCount));
                return;
            }
            RectTransform root = rect;
            for (var parent = root.parent as RectTransform; parent != null && Enabled(parent, typeof(ILayoutGroup)).Count > 0;
                parent = parent.parent as RectTransform)
                root = parent;
            if (root == rect && Enabled(rect, typeof(ILayoutController)).Count == 0)
                return;
            if (!pending.Contains(root))
                pending.Add(root);
        }

        internal static void RebuildPending()
        {
            if (rebuilding)
                return;
            foreach (var mark in deferred.ToArray())
                if (mark.Value < Time.frameCount)
                {
                    deferred.Remove(mark);
                    MarkLayoutForRebuild(mark.Key);
                }
            if (pending.Count == 0)
                return;
            var roots = new List<RectTransform>(pending);
            pending.Clear();
            foreach (RectTransform root in roots)
                if (root != null)
                    Rebuild(root);
        }

        static void Rebuild(RectTransform root)
        {
            bool outer = !rebuilding;
            rebuilding = true;
            try
            {
                Calculate(root, e => e.CalculateLayoutInputHorizontal());
                Control(root, c => c.SetLayoutHorizontal());
                Calculate(root, e => e.CalculateLayoutInputVertical());
                Control(root, c => c.SetLayoutVertical());
            }
            finally
            {
                if (outer)
                    rebuilding = false;
            }
        }

        // Children before parents, since a parent's sizes come from its children.
        static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null)
                return;
            List<Component> elements = Enabled(rect, typeof(ILayoutElement));
            if (elements.Count == 0 && rect.GetComponent(typeof(ILayoutGroup)) == null)
                return;
            for (int i = 0; i < rect.childCount; i++)
                Calculate(rect.GetChild(i) as RectTransform, action);
            foreach (Component c in elements)
                action((ILayoutElement)c);
        }

        // Parents before children; controllers of their own rect before those that place children.
        static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null)
                return;
            List<Component> controllers = Enabled(rect, typeof(ILayoutController));
            if (controllers.Count == 0)
                return;
            foreach (Component c in controllers)
                if (c is ILayoutSelfController)
                    action((ILayoutController)c);
            foreach (Component c in controllers)
                if (!(c is ILayoutSelfController))
                    action((ILayoutController)c);
            for (int i = 0; i < rect.childCount; i++)
                Control(rect.GetChild(i) as RectTransform, action);
        }

        internal static List<Component> Enabled(Component on, Type type)
        {
            var list = new List<Component>();
            foreach (Component c in on.GetComponents(type))
                if (!(c is Behaviour b) || b.isActiveAndEnabled)
                    list.Add(c);
            return list;
        }

        // Size of the rect and of its parent's, to notice a change of dimensions between frames.
        internal static int Dimensions(RectTransform rect)
        {
            var parent = rect.parent as RectTransform;
            Rect p = parent != null ? parent.rect : new Rect(0f, 0f, Screen.width, Screen.height);
            return HashCode.Combine(rect.rect.width, rect.rect.height, p.width, p.height);
        }

        internal static int ChildrenHash(Transform t)
        {
            int hash = t.childCount;
            for (int i = 0; i < t.childCount; i++)
                hash = hash * 31 + t.GetChild(i).GetInstanceID() * 2 + (t.GetChild(i).gameObject.activeSelf ? 1 : 0);
            return hash;
        }
    }

    /// <summary>
    /// Internal here; Unity's LayoutUtility is public and also offers per-axis getters such as
    /// GetPreferredWidth and GetPreferredHeight.
    /// </summary>
    internal static class LayoutUtility
    {
        internal static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetProperty(rect, e => e.minWidth, 0f) : GetProperty(rect, e => e.minHeight, 0f);
        }

        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            float preferred = axis == 0 ? GetProperty(rect, e => e.preferredWidth, 0f) : GetProperty(rect, e => e.preferredHeight, 0f);
            return Math.Max(GetMinSize(rect, axis), preferred);
        }

        internal static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetProperty(rect, e => e.flexibleWidth, 0f) : GetProperty(rect, e => e.flexibleHeight, 0f);
        }

        // The value of the highest priority element that sets it (not negative); the largest among equals.
        static float GetProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
                return 0f;
            float result = defaultValue;
            int best = int.MinValue;
            foreach (Component c in LayoutRebuilder.Enabled(rect, typeof(ILayoutElement)))
            {
                var e = (ILayoutElement)c;
                float value = property(e);
                if (value < 0f || e.layoutPriority < best)
                    continue;
                if (e.layoutPriority > best)
                {
                    result = value;
                    best = e.layoutPriority;
                }
                else if (value > result)
                    result = value;
            }
            return result;
        }
    }
}
