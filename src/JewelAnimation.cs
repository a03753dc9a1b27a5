/*
 * Grows a UI element from nothing toward full size after SetAnimation(true). Passing false only
 * copies the current scale into the working vector.
 */
using UnityEngine;

public class JewelAnimation : MonoBehaviour
{
    private bool isAnimation;
    private float speed;
    private RectTransform rect;
    private Vector3 scale;
    private float move;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        scale = rect.transform.localScale;
    }

    public void SetAnimation(bool isTrue)
    {
        if (isTrue)
        {
            move = 1f;
            isAnimation = isTrue;
            rect.transform.localScale = Vector3.zero;
            scale = Vector3.zero;
        }
        else
        {
            scale = rect.transform.localScale;
        }
    }

    private void Update()
    {
        if (isAnimation && rect != null)
        {
            // move shrinks by a tenth each frame, so the x and y scale reads 0.1, 0.19, 0.271 and
            // so on, about 0.65 after ten frames, and approaches 1 without quite reaching it.
            move *= 0.9f;

            scale.x = 1 - move;
            scale.y = 1 - move;

            rect.transform.localScale = scale;
        }
    }

}
