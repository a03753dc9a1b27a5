// Stand-in for Unity's UnityEngine.UI LayoutElement, ContentSizeFitter and AspectRatioFitter: the sizes an element
// asks for, and the controllers that size their own rect from their content or an aspect ratio.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField]
        bool m_IgnoreLayout;
        [SerializeField]
        float m_MinWidth = -1f;
        [SerializeField]
        float m_MinHeight = -1f;
        [SerializeField]
        float m_PreferredWidth = -1f;
        [SerializeField]
        float m_PreferredHeight = -1f;
        [SerializeField]
        float m_FlexibleWidth = -1f;
        [SerializeField]
        float m_FlexibleHeight = -1f;
        [SerializeField]
        int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } }
        /// <summary>
        /// Only preferredHeight can be set in this stub; in Unity every one of these properties has
        /// a setter that marks the layout dirty.
        /// </summary>
        public virtual float minWidth { get { return m_MinWidth; } }
        public virtual float minHeight { get { return m_MinHeight; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected void SetDirty()
        {
            if (gameObject != null && IsActive())
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        /// <summary>
        /// Unity also exposes these modes as the horizontalFit and verticalFit properties; here
        /// they exist only as serialized fields.
        /// </summary>
        [SerializeField]
        protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField]
        protected FitMode m_VerticalFit = FitMode.Unconstrained;

        int lastDimensions;
        int lastChildren;

        public virtual void SetLayoutHorizontal()
        {
            Fit(0, m_HorizontalFit);
        }

        public virtual void SetLayoutVertical()
        {
            Fit(1, m_VerticalFit);
        }

        void Fit(int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained)
                return;
            var rect = (RectTransform)transform;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rect, axis) : LayoutUtility.GetPreferredSize(rect, axis);
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        protected void SetDirty()
        {
            if (IsActive())
                LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
        }

        void Update()
        {
            int dimensions = LayoutRebuilder.Dimensions((RectTransform)transform);
            int childrenHash = LayoutRebuilder.ChildrenHash(transform);
            if (dimensions != lastDimensions || childrenHash != lastChildren)
            {
                lastDimensions = dimensions;
                lastChildren = childrenHash;
                SetDirty();
            }
            LayoutRebuilder.RebuildPending();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        /// <summary>
        /// Only aspectRatio has a property here; Unity also exposes the mode as aspectMode.
        /// </summary>
        [SerializeField]
        AspectMode m_AspectMode = AspectMode.None;
        [SerializeField]
        float m_AspectRatio = 1f;

        int lastDimensions;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; SetDirty(); } }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        /// <summary>
        /// There is no OnDisable in this stub; Unity's fitter marks its layout for rebuild when it
        /// is disabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            UpdateRect();
        }

        protected void SetDirty()
        {
            UpdateRect();
        }

        void Update()
        {
            if (LayoutRebuilder.Dimensions((RectTransform)transform) != lastDimensions)
                UpdateRect();
            LayoutRebuilder.RebuildPending();
        }

        void UpdateRect()
        {
            if (!IsActive())
                return;
            var rect = (RectTransform)transform;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    var parent = rect.parent as RectTransform;
                    // Without a parent, the screen size is used here; Unity's fitter takes a zero
                    // size in that case.
                    Vector2 parentSize = parent != null ? parent.rect.size : new Vector2(Screen.width, Screen.height);
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.anchoredPosition = Vector2.zero;
                    Vector2 sizeDelta = Vector2.zero;
                    if ((parentSize.y * m_AspectRatio < parentSize.x) ^ (m_AspectMode == AspectMode.FitInParent))
                        sizeDelta.y = parentSize.x / m_AspectRatio - parentSize.y;
                    else
                        sizeDelta.x = parentSize.y * m_AspectRatio - parentSize.x;
                    rect.sizeDelta = sizeDelta;
                    break;
            }
            lastDimensions = LayoutRebuilder.Dimensions(rect);
        }
    }
}
