// Stand-in for Unity's UnityEngine.UI.ScrollRect: dragging moves the content inside the viewport, with Unity's
// movement types (unrestricted, elastic, clamped), inertia and normalized positions; onValueChanged reports moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        RectTransform m_Content;
        [SerializeField]
        bool m_Horizontal = true;
        [SerializeField]
        bool m_Vertical = true;
        [SerializeField]
        MovementType m_MovementType = MovementType.Elastic;
        [SerializeField]
        float m_Elasticity = 0.1f;
        [SerializeField]
        bool m_Inertia = true;
        [SerializeField]
        float m_DecelerationRate = 0.135f;
        [SerializeField]
        RectTransform m_Viewport;
        [SerializeField]
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 pointerStartLocal;
        Vector2 contentStartPosition;
        Vector2 viewMin, viewMax, contentMin, contentMax;
        Vector2 prevPosition;
        Vector2 m_Velocity;
        bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null)
                prevPosition = m_Content.anchoredPosition;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        Vector2 LocalPointer(PointerEventData eventData)
        {
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, EventSystem.EventCamera(gameObject), out local);
            return local;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            UpdateBounds();
            pointerStartLocal = LocalPointer(eventData);
            contentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
                return;
            UpdateBounds();
            Vector2 position = contentStartPosition + (LocalPointer(eventData) - pointerStartLocal);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
                for (int axis = 0; axis < 2; axis++)
                    if (offset[axis] != 0f)
                        position[axis] -= RubberDelta(offset[axis], viewMax[axis] - viewMin[axis]);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                m_Dragging = false;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        // Elastic return, inertia and clamping after a drag; a move of the content raises onValueChanged.
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;
            LayoutRebuilder.RebuildPending();
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && deltaTime > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, deltaTime);
                        m_Velocity[axis] = Math.Abs(speed) < 1f ? 0f : speed;
                    }
                    else if (m_Inertia)
                    {
                        float speed = m_Velocity[axis] * (float)Math.Pow(m_DecelerationRate, deltaTime);
                        m_Velocity[axis] = Math.Abs(speed) < 1f ? 0f : speed;
                        position[axis] += m_Velocity[axis] * deltaTime;
                    }
                    else
                        m_Velocity[axis] = 0f;
                }
                if (m_MovementType == MovementType.Clamped)
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && deltaTime > 0f)
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - prevPosition) / deltaTime, deltaTime * 10f);
            if (m_Content.anchoredPosition != prevPosition)
            {
                prevPosition = m_Content.anchoredPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Math.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Math.Sign(overStretching);
        }

        /// <summary>
        /// Unlike Unity's Mathf.SmoothDamp, this has no maximum speed and no check that stops the
        /// result overshooting the target.
        /// </summary>
        static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime)
        {
            float omega = 2f / Math.Max(0.0001f, smoothTime);
            float x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * deltaTime;
            velocity = (velocity - omega * temp) * exp;
            return target + (change + temp) * exp;
        }

        // The view's rect and the content's, in the view's space; content smaller than the view counts as the view's
        // size around the content's pivot, as in Unity.
        void UpdateBounds()
        {
            Rect view = viewRect.rect;
            viewMin = new Vector2(view.xMin, view.yMin);
            viewMax = new Vector2(view.xMax, view.yMax);
            if (m_Content == null)
            {
                contentMin = contentMax = Vector2.zero;
                return;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = contentMax = viewRect.InverseTransformPoint(corners[0]);
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = viewRect.InverseTransformPoint(corners[i]);
                contentMin = Vector2.Min(contentMin, p);
                contentMax = Vector2.Max(contentMax, p);
            }
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = (viewMax[axis] - viewMin[axis]) - (contentMax[axis] - contentMin[axis]);
                if (excess > 0f)
                {
                    contentMin[axis] -= excess * m_Content.pivot[axis];
                    contentMax[axis] += excess * (1f - m_Content.pivot[axis]);
                }
            }
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
                return offset;
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? m_Horizontal : m_Vertical))
                    continue;
                float min = contentMin[axis] + delta[axis];
                float max = contentMax[axis] + delta[axis];
                if (min > viewMin[axis])
                    offset[axis] = viewMin[axis] - min;
                else if (max < viewMax[axis])
                    offset[axis] = viewMax[axis] - max;
            }
            return offset;
        }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = contentMax[axis] - contentMin[axis];
            float viewSize = viewMax[axis] - viewMin[axis];
            if (contentSize <= viewSize)
                return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            return (viewMin[axis] - contentMin[axis]) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            UpdateBounds();
            float hiddenLength = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            float contentMinPosition = viewMin[axis] - value * hiddenLength;
            Vector3 local = m_Content.localPosition;
            float current = axis == 0 ? local.x : local.y;
            float newPosition = current + contentMinPosition - contentMin[axis];
            if (Math.Abs(current - newPosition) > 0.01f)
            {
                m_Content.localPosition = axis == 0 ? new Vector3(newPosition, local.y, local.z) : new Vector3(local.x, newPosition, local.z);
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }
    }
}
