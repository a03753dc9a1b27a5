// Stand-in for Unity's Canvas, CanvasRenderer, CanvasGroup and RectTransformUtility (UI module, engine part):
// a root Screen Space Overlay canvas covers the screen so that UI world positions are screen pixels; the
// renderer keeps its colour and texture; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        RenderMode m_RenderMode;
        [SerializeField]
        Camera m_Camera;
        [SerializeField]
        int m_SortingOrder;
        [SerializeField]
        bool m_OverrideSorting;
        [SerializeField]
        float m_ScaleFactor = 1f;
        [SerializeField]
        float m_PlaneDistance = 100f;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; PlaceOnScreen(); }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; PlaceOnScreen(); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; PlaceOnScreen(); }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled)
                        root = c;
                }
                return root;
            }
        }

        // The sorting order that applies to this canvas: its own when it is a root or overrides sorting.
        internal int EffectiveSortingOrder
        {
            get { return isRootCanvas || m_OverrideSorting ? m_SortingOrder : transform.parent.GetComponentInParent<Canvas>().EffectiveSortingOrder; }
        }

        /// <summary>
        /// The rect follows the screen only when it is placed here, by a setter or by
        /// ForceUpdateCanvases, whereas Unity resizes a root canvas whenever the screen size
        /// changes.
        /// </summary>
        void OnEnable()
        {
            PlaceOnScreen();
        }

        // A root overlay canvas (or a camera canvas without a camera, which Unity draws as overlay) covers the screen:
        // its centre at the screen's centre, its size the screen's divided by the scale factor, so that UI world
        // positions are screen pixels. A camera canvas fills its camera's view at planeDistance in front of it.
        internal void PlaceOnScreen()
        {
            var rt = transform as RectTransform;
            if (rt == null || !isRootCanvas || m_RenderMode == RenderMode.WorldSpace)
                return;
            float scale = m_ScaleFactor > 0f ? m_ScaleFactor : 1f;
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
            rt.rotation = Quaternion.identity;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera != null)
            {
                // In this stub, camera mode always sizes the canvas from orthographicSize and sets
                // it along world +z with no rotation, whereas Unity turns it to face the camera
                // along the camera's forward and fits a perspective camera's field of view.
                float units = 2f * m_Camera.orthographicSize / Screen.height * scale;
                Vector3 eye = m_Camera.transform.position;
                rt.localScale = new Vector3(units, units, units);
                rt.position = new Vector3(eye.x, eye.y, eye.z + m_PlaneDistance);
                return;
            }
            rt.localScale = new Vector3(scale, scale, scale);
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }

        // Places the root canvases and runs the pending layout rebuilds, as Unity does before drawing.
        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
                if (canvas.enabled)
                    canvas.PlaceOnScreen();
            LayoutRebuilder.RebuildPending();
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color rendererColor = Color.white;

        internal Texture texture { get; private set; }

        public Color GetColor()
        {
            return rendererColor;
        }

        public void SetColor(Color color)
        {
            rendererColor = color;
        }

        public void SetTexture(Texture value)
        {
            texture = value;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;
        [SerializeField]
        bool m_Interactable = true;
        [SerializeField]
        bool m_BlocksRaycasts = true;
        [SerializeField]
        internal bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        // Whether the enabled groups from t upwards allow what test asks, as Unity combines them.
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> test)
        {
            var groups = new List<CanvasGroup>();
            for (; t != null; t = t.parent)
            {
                t.GetComponents(groups);
                bool stop = false;
                foreach (CanvasGroup g in groups)
                {
                    if (!g.enabled)
                        continue;
                    if (!test(g))
                        return false;
                    stop |= g.m_IgnoreParentGroups;
                }
                if (stop)
                    return true;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        // Where the ray through screenPoint, from the camera (which looks along +z) or straight into an overlay canvas,
        // meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            // The ray here always runs along world +z, whereas Unity casts cam.ScreenPointToRay,
            // which follows the camera's rotation and fans out from a perspective eye.
            if (cam != null)
                origin = cam.ScreenToWorldPoint(origin);
            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = Dot(direction, normal);
            worldPoint = origin;
            if (Math.Abs(facing) < 1e-6f)
                return false;
            // A plane behind the ray's origin still counts as a hit here, with a negative
            // distance, whereas Unity's Plane.Raycast returns false for it.
            float distance = Dot(rect.position - origin, normal) / facing;
            worldPoint = origin + direction * distance;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
                return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            Rect r = rect.rect;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)
                && local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

        static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        // The bounds of child and everything under it, in root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            bool any = false;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            foreach (RectTransform rt in child.GetComponentsInChildren<RectTransform>())
            {
                rt.GetWorldCorners(corners);
                foreach (Vector3 corner in corners)
                {
                    Vector3 p = root.InverseTransformPoint(corner);
                    min = any ? new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z)) : p;
                    max = any ? new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z)) : p;
                    any = true;
                }
            }
            if (!any)
                return new Bounds(Vector3.zero, Vector3.zero);
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        [SerializeField]
        ScaleMode m_UiScaleMode;
        [SerializeField]
        float m_ScaleFactor = 1f;
        [SerializeField]
        Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField]
        float m_MatchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; Handle(); }
        }

        /// <summary>
        /// No OnDisable is given, so the canvas keeps the last scale factor, whereas Unity's
        /// CanvasScaler sets it back to 1 when disabled.
        /// </summary>
        protected override void OnEnable()
        {
            Handle();
        }

        void Update()
        {
            Handle();
        }

        // Sets the canvas scale factor; with a reference resolution, width and height are matched on a log scale as in Unity.
        void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || !isActiveAndEnabled)
                return;
            // ConstantPhysicalSize also takes the fixed factor here, whereas Unity derives it from
            // Screen.dpi; only the log match of width and height is offered, with no Expand or
            // Shrink.
            float scale = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                double logWidth = Math.Log(Screen.width / m_ReferenceResolution.x, 2);
                double logHeight = Math.Log(Screen.height / m_ReferenceResolution.y, 2);
                scale = (float)Math.Pow(2, logWidth + (logHeight - logWidth) * m_MatchWidthOrHeight);
            }
            canvas.scaleFactor = scale;
        }
    }
}
