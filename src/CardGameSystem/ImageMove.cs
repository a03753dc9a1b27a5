/*
 * Moves a UI element back and forth from its starting local position along MoveSize in a sine wave
 * driven by an angle that advances AngleSpeed degrees per second.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class ImageMove : MonoBehaviour
    {
        public float Angle;
        public float AngleSpeed;
        public Vector3 MoveSize;

        RectTransform rt;
        Vector3 position;

        void Awake()
        {
            rt = GetComponent<RectTransform>();
            // The start position is captured once and used as the base of every offset.
            position = rt.localPosition;
        }

        /// <summary>
        /// Keeps the angle within 0 to 360 so it cannot grow without bound.
        /// </summary>
        float WrapAngle(float a)
        {
            while (a > 360) a -= 360;
            while (a < 0) a += 360;
            return a;
        }
         
        void Update()
        {
            Angle = WrapAngle(Angle + AngleSpeed * Time.deltaTime);
            // The sine is remapped from -1..1 to 0..1: angle 90 gives the full MoveSize offset,
            // 270 gives the start position.
            float normal = (Mathf.Sin(0.017453292f * Angle) + 1) * 0.5f;
            rt.localPosition = position + MoveSize * normal;
        }
    }
}
