/*
 * Scales an object between zero and maxSize: while isDown it shrinks to zero within half a second,
 * and otherwise it grows back toward maxSize with per-frame easing.
 */
using UnityEngine;

public class ScaleUp : MonoBehaviour
{
    public Vector3 scale;
    public float maxSize;

    private float size;
    public bool isDown;

    private void Awake()
    {
        transform.localScale = scale;
        // Starting at size 1 makes the first frame's scale zero, so the object grows in from
        // nothing.
        size = 1;
        isDown = false;
    }

    void Update()
    {
        if (isDown)
        {
            // Size rises two units per second and is capped at 1, i.e. zero scale after 0.5
            // seconds from full size.
            size += Time.deltaTime * 2;
            if (size > 1)
            {
                size = 1;
            }

            scale.x = 1 - size;
            scale.y = 1 - size;
            scale.z = 1;
            transform.localScale = scale * maxSize;
        }
        else
        {
            // This decay is per frame, so speed depends on frame rate: at 60 frames per second
            // size falls to about 0.05 after one second.
            size *= 0.95f;
            scale.x = 1 - size;
            scale.y = 1 - size;
            scale.z = 1;

            transform.localScale = scale * maxSize;
        }

    }
}
