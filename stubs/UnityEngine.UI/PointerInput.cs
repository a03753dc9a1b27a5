// The stand-in's own input module (not a Unity type): the host and the tests hand pointer events in here, and
// they reach the UI as Unity's StandaloneInputModule delivers them (press, release, click, drag and drop).
// Pointer -1 is the mouse's left button; a touch uses its finger id.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        static readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        // No pointer is down at the start (EngineLoop.Reset).
        internal static void Reset()
        {
            pointers.Clear();
        }

        internal static PointerEventData Find(int pointerId)
        {
            PointerEventData data;
            return pointers.TryGetValue(pointerId, out data) ? data : null;
        }

        static PointerEventData Get(int pointerId, Vector2 position)
        {
            PointerEventData data = Find(pointerId);
            if (data == null)
            {
                data = new PointerEventData(EventSystem.current) { pointerId = pointerId, position = position };
                pointers[pointerId] = data;
            }
            data.delta = position - data.position;
            data.position = position;
            var hits = new List<RaycastResult>();
            EventSystem.Raycast(position, hits);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default(RaycastResult);
            data.pointerEnter = data.pointerCurrentRaycast.gameObject;
            return data;
        }

        public static void Down(Vector2 position, int pointerId = -1)
        {
            PointerEventData data = Get(pointerId, position);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = position;
            // Unity's module also clears the EventSystem's selection when a press lands on another
            // selectable object; this Down leaves the selection as it is.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            data.clickCount = pressed != null && pressed == data.lastPress && time - data.clickTime < 0.3f ? data.clickCount + 1 : 1;
            data.clickTime = time;
            data.pointerPress = pressed;
            // Unity's module also executes initializePotentialDrag on this drag handler at the
            // press; here that event is never sent.
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        // Moves a pressed pointer: past the drag threshold the drag begins, then each move is a drag.
        public static void Move(Vector2 position, int pointerId = -1)
        {
            PointerEventData data = Get(pointerId, position);
            if (data.pointerDrag == null || !data.IsPointerMoving())
                return;
            if (!data.dragging)
            {
                EventSystem system = EventSystem.current;
                float threshold = system != null ? system.pixelDragThreshold : 10f;
                if (data.useDragThreshold && (data.pressPosition - position).sqrMagnitude < threshold * threshold)
                    return;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        public static void Up(Vector2 position, int pointerId = -1)
        {
            PointerEventData data = Get(pointerId, position);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
            if (pointerId >= 0)
                pointers.Remove(pointerId);
        }

        public static void Click(Vector2 position, int pointerId = -1)
        {
            Down(position, pointerId);
            Up(position, pointerId);
        }

        // Clicks at the screen point of the centre of target's rect (what lies on top there receives it).
        public static void Click(GameObject target)
        {
            var rect = target.transform as RectTransform;
            Rect r = rect != null ? rect.rect : new Rect(0f, 0f, 0f, 0f);
            Vector3 world = target.transform.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
            Camera camera = EventSystem.EventCamera(target);
            Click(camera != null ? (Vector2)camera.WorldToScreenPoint(world) : (Vector2)world);
        }
    }
}
