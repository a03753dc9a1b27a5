/*
 * Slides a RectTransform between two anchored positions. SwapState flips the target state, and
 * Update moves amount toward 0 for Top or 1 for Bottom at Speed per second. It then lerps the
 * anchored position between the two points. Instance refers to the Playground whose Awake ran
 * last.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace CardGameSystem
{
    public class Playground : MonoBehaviour
    {
        public static Playground Instance { get; private set; }

        RectTransform rt;
        private void Awake()
        {
            Instance = this;
            rt = GetComponent<RectTransform>();
            // Placed at the bottom point, but state defaults to Top with amount 0, so the first
            // Update moves it to the top point.
            rt.anchoredPosition = Positions[1];
        }

        public enum State
        {
            Top, Bottom
        }
        State state;
        float amount;




        public float Speed = 2.0f;
        private Vector2[] Positions = new Vector2[]
        {
            new Vector2(0,0),
            new Vector2(0,-80) };

        /// <summary>
        /// 위/아래 상태를 전환합니다.
        /// </summary>
        public void SwapState()
        {
            if(state == State.Bottom)
            {
                state = State.Top;
            }
            else
            {
                state = State.Bottom;
            }
        }

        /// <summary>
        /// Converts a world point into this rect's local space; ToWorldPoint does the reverse.
        /// </summary>
        public Vector2 ToLocalPoint(Vector2 p)
        {
            return rt.InverseTransformPoint(p);
        }
        public Vector2 ToWorldPoint( Vector2 p )
        {
            return rt.TransformPoint( p );
        }

        private void Update()
        {
            switch (state)
            {
                // At Speed 2 a full move takes half a second; the clamp keeps amount within 0..1.
                case State.Top: amount = Mathf.Clamp(amount - Time.deltaTime * Speed, 0, 1); break;
                case State.Bottom: amount = Mathf.Clamp(amount + Time.deltaTime * Speed, 0, 1); break;
            }
            rt.anchoredPosition = Vector2.Lerp(Positions[0], Positions[1], amount);
        }
    }
}
