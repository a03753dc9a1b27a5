// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.VRInputModule, the members VRCursor calls: the
// cursor's position, the object it hovers, and a submit that reaches the UI as a left click on that object.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public static class VRInputModule
    {
        // Where the VR cursor is, in world space (VRCursor sets it every frame).
        public static Vector3 cursorPosition;

        // The object the cursor is over, or null.
        public static GameObject targetObject { get; private set; }

        public static void PointerEnter(GameObject obj)
        {
            targetObject = obj;
        }

        public static void PointerExit(GameObject obj)
        {
            if (targetObject == obj)
                targetObject = null;
        }

        // Clicks obj (or the first object above it that takes clicks), as a press and release of the
        // left button at the cursor would.
        public static void PointerSubmit(GameObject obj)
        {
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                pointerCurrentRaycast = new RaycastResult { gameObject = obj, worldPosition = cursorPosition },
                pointerEnter = obj,
                eligibleForClick = true,
                clickCount = 1
            };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(obj, data, ExecuteEvents.pointerClickHandler);
        }
    }
}
