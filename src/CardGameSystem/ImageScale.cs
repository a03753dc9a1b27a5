/*
 * Pulses a UI element's scale between minScale and maxScale using the sine of an angle that
 * advances Speed degrees per second.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class ImageScale : MonoBehaviour
    {
        public Vector2 minScale = Vector2.one;
        public Vector2 maxScale = Vector2.one;
        public float Speed;
        public float Angle;

        RectTransform rt;

        void Awake()
        {
            rt = GetComponent<RectTransform>();
        }

        float WrapAngle(float a)
        {
            while (a > 360) a -= 360;
            while (a < 0) a += 360;
            return a;
        }

        void Update()
        {
            Angle = WrapAngle(Angle + Speed * Time.deltaTime);
            // The sine stays in -1..1; Vector2.Lerp clamps it to 0..1, so from 180 to 360 degrees
            // the scale rests at minScale and only 0 to 180 produces a pulse.
            var normal = Mathf.Sin(0.017453292f * Angle);
            // Assigning a Vector2 to localScale sets z to 0.
            rt.localScale = Vector2.Lerp(minScale, maxScale, normal);
        }
    }
}
