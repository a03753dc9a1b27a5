// Stand-in for Unity's UnityEngine.EventSystems: EventSystem with the graphic raycast, the event data, the handler
// interfaces and ExecuteEvents. Pointer events come in through PointerInput (the stand-in's own input module).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here, whereas Unity's BaseEventData keeps it and reaches
        /// currentInputModule and selectedObject through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        GameObject press;

        // The object that got the press; the one before it stays as lastPress (for counting clicks).
        public GameObject pointerPress
        {
            get { return press; }
            set
            {
                if (press != value)
                {
                    lastPress = press;
                    press = value;
                }
            }
        }

        public GameObject lastPress { get; private set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0f;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField]
        int m_DragThreshold = 10;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
                systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        // Over a UI object at the pointer's last position: the one PointerInput knows, else the mouse or the touch with that id.
        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = PointerInput.Find(pointerId);
            if (data != null)
                return data.pointerEnter != null;
            // For a pointer it has no data on, this stub does a fresh raycast at the mouse or
            // touch position, whereas Unity's pointer input module answers false.
            Vector2 position = Input.mousePosition;
            if (pointerId >= 0)
            {
                bool found = false;
                foreach (Touch touch in Input.touches)
                    if (touch.fingerId == pointerId)
                    {
                        position = touch.position;
                        found = true;
                    }
                if (!found)
                    return false;
            }
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = position }, results);
            return results.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            Raycast(eventData.position, raycastResults);
        }

        sealed class Hit
        {
            public GameObject gameObject;
            public bool overlay;
            public bool graphic;
            public int sortingOrder;
            public int order;
            public float distance;
            public Vector3 world;
        }

        // What lies under the screen point, topmost first, as Unity's raycasters find it: the active raycast target
        // graphics (overlay canvases above all), and the enabled 2D colliders seen by the main camera (as a
        // Physics2DRaycaster on it would). Then higher sorting order first; among graphics the later drawn (later in
        // the hierarchy); then nearer the camera.
        internal static void Raycast(Vector2 position, List<RaycastResult> results)
        {
            results.Clear();
            Canvas.ForceUpdateCanvases();
            var order = new Dictionary<GameObject, int>();
            foreach (GameObject go in EngineLoop.LiveObjects())
                if (go.transform.parent == null)
                    foreach (GameObject g in go.Descendants(false))
                        order[g] = order.Count;
            var hits = new List<Hit>();
            // Every graphic and 2D collider is tested here whether or not a GraphicRaycaster sits
            // on its canvas or a Physics2DRaycaster on the camera, whereas Unity finds only what
            // an enabled raycaster reports.
            foreach (Graphic graphic in Object.FindObjectsOfType<Graphic>())
            {
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || !order.ContainsKey(graphic.gameObject))
                    continue;
                // No ICanvasRaycastFilter on the graphic's objects is asked, for example an
                // image's alpha threshold, whereas Unity's Graphic.Raycast consults them before
                // counting a hit.
                if (!Contains(graphic.rectTransform, position) || !CanvasGroup.Allows(graphic.transform, g => g.blocksRaycasts))
                    continue;
                bool masked = false;
                for (Transform t = graphic.transform; t != null && !masked; t = t.parent)
                {
                    Mask mask = t.GetComponent<Mask>();
                    masked = mask != null && mask.isActiveAndEnabled && !Contains(mask.rectTransform, position);
                }
                if (masked)
                    continue;
                Canvas canvas = graphic.GetComponentInParent<Canvas>();
                Camera camera = EventCamera(graphic.gameObject);
                var hit = new Hit { gameObject = graphic.gameObject, graphic = true, order = order[graphic.gameObject] };
                hit.overlay = canvas != null && camera == null;
                hit.sortingOrder = canvas != null ? canvas.EffectiveSortingOrder : 0;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(graphic.rectTransform, position, camera, out hit.world);
                hit.distance = camera != null ? Math.Abs(hit.world.z - camera.transform.position.z) : 0f;
                hits.Add(hit);
            }
            Camera main = Camera.main;
            if (main != null)
            {
                Vector3 world = main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
                foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
                {
                    if (!collider.isActiveAndEnabled || !order.ContainsKey(collider.gameObject) || !collider.OverlapPoint(world))
                        continue;
                    Renderer renderer = collider.GetComponent<Renderer>();
                    Vector3 at = collider.transform.position;
                    hits.Add(new Hit
                    {
                        gameObject = collider.gameObject,
                        sortingOrder = renderer != null ? renderer.sortingOrder : 0,
                        order = order[collider.gameObject],
                        distance = Math.Abs(at.z - main.transform.position.z),
                        world = new Vector3(world.x, world.y, at.z)
                    });
                }
            }
            // Sorting layers and camera depth play no part in this order, whereas Unity's raycast
            // comparer weighs both before sorting order.
            hits.Sort((a, b) =>
            {
                if (a.overlay != b.overlay)
                    return a.overlay ? -1 : 1;
                if (a.sortingOrder != b.sortingOrder)
                    return b.sortingOrder.CompareTo(a.sortingOrder);
                if (a.graphic && b.graphic && a.order != b.order)
                    return b.order.CompareTo(a.order);
                if (a.distance != b.distance)
                    return a.distance.CompareTo(b.distance);
                return b.order.CompareTo(a.order);
            });
            foreach (Hit hit in hits)
                results.Add(new RaycastResult
                {
                    gameObject = hit.gameObject,
                    distance = hit.distance,
                    index = results.Count,
                    depth = hit.order,
                    sortingOrder = hit.sortingOrder,
                    screenPosition = position,
                    worldPosition = hit.world
                });
        }

        static bool Contains(RectTransform rect, Vector2 position)
        {
            return rect != null && RectTransformUtility.RectangleContainsScreenPoint(rect, position, EventCamera(rect.gameObject));
        }

        // The camera that shows the canvas of go: none for an overlay canvas (UI positions are screen pixels).
        internal static Camera EventCamera(GameObject go)
        {
            Canvas canvas = go != null ? go.GetComponentInParent<Canvas>() : null;
            if (canvas == null)
                return null;
            canvas = canvas.rootCanvas;
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null)
                return null;
            return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, e) => h.OnPointerDown((PointerEventData)e); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, e) => h.OnPointerUp((PointerEventData)e); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, e) => h.OnPointerClick((PointerEventData)e); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, e) => h.OnBeginDrag((PointerEventData)e); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, e) => h.OnDrag((PointerEventData)e); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, e) => h.OnEndDrag((PointerEventData)e); }
        }

        public static EventFunction<IDropHandler> dropHandler
        {
            get { return (h, e) => h.OnDrop((PointerEventData)e); }
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return list;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    list.Add(handler);
            return list;
        }

        // Sends the event to every enabled handler on target; true if there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Sends the event to the first object from root upwards that handles it, and returns that object.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
                Execute(handler, eventData, callbackFunction);
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
            return null;
        }
    }
}
