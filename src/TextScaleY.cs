/*
 * Grows a RectTransform vertically. Awake flattens its Y scale to 0, and after a half-second delay
 * Update eases it toward 1 by shrinking v by 5% each frame. Set flattens it again, but the timer
 * is not reset, so a later Set grows it right away.
 */
using UnityEngine;

public class TextScaleY : MonoBehaviour
{
    private UnityEngine.RectTransform rt;
    private Vector3 s = new Vector3(1.0f, 0.0f, 1.0f);
    public float v;
    private float timer;

    public void Awake()
    {
        rt = gameObject.GetComponent<UnityEngine.RectTransform>();
        rt.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        v = 1.0f;
        this.timer = 0.5f;
    }

    public void Set()
    {
        rt.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        v = 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            // Y scale is 1 - v; after 10 frames v is about 0.599 and the Y scale about 0.401.
            // Because the step is per frame, the speed depends on the frame rate.
            v = v * 0.95f;
            s.y = 1 - v;
            if (s.y > 1.0f)
                s.y = 1.0f;

            rt.localScale = s;
        }
    }
}
