// Places a RectTransform horizontally at its parent's left, centre or right and sets its width (written from its callers).
using UnityEngine;

namespace AdMediator
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformX : MonoBehaviour
    {
        public enum Position
        {
            Left,
            Center,
            Right
        }

        public void SetPosition(Position position)
        {
            float x = position == Position.Left ? 0f : position == Position.Right ? 1f : 0.5f;
            RectTransform rt = (RectTransform)transform;
            rt.anchorMin = new Vector2(x, rt.anchorMin.y);
            rt.anchorMax = new Vector2(x, rt.anchorMax.y);
            rt.pivot = new Vector2(x, rt.pivot.y);
            rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y);
        }

        public void SetSize(Vector2 size)
        {
            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(size.x, rt.sizeDelta.y);
        }
    }
}
