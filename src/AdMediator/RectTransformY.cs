// Places a RectTransform vertically at its parent's top, centre or bottom and sets its height (written from its callers).
using UnityEngine;

namespace AdMediator
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformY : MonoBehaviour
    {
        public enum Position
        {
            Top,
            Center,
            Bottom
        }

        public void SetPosition(Position position)
        {
            float y = position == Position.Bottom ? 0f : position == Position.Top ? 1f : 0.5f;
            RectTransform rt = (RectTransform)transform;
            rt.anchorMin = new Vector2(rt.anchorMin.x, y);
            rt.anchorMax = new Vector2(rt.anchorMax.x, y);
            rt.pivot = new Vector2(rt.pivot.x, y);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0f);
        }

        public void SetSize(Vector2 size)
        {
            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, size.y);
        }
    }
}
