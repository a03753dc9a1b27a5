/*
 * Fade overlay for layout changes: Show sets its scale and callback, Update raises the sprite
 * alpha from 0 to 0.9 over one second, invokes the callback at the peak, fades back over the next
 * second and then destroys its GameObject.
 */
using System;
using UnityEngine;

namespace CardGameSystem
{
    public class TableauLayoutSwitch : MonoBehaviour
    {
        public enum State
        {
            GoDark,
            GoLight
        }

        private Action callback;
        private SpriteRenderer spriteRenderer;
        Color source = new Color(1, 1, 1, 0);
        Color target = new Color(1, 1, 1, 0.9f);
        private float time;
        private State state;

        /// <summary>
        /// The callback is not run here; it waits for Update to reach one second.
        /// </summary>
        public void Show(Vector2 size, Action changeCallback)
        {
            transform.localScale = size;
            callback = changeCallback;
        }

        /// <summary>
        /// Reads the sprite bounds cached in Awake, so it is valid right after Instantiate.
        /// </summary>
        public Vector2 Size
        {
            get { return spriteRenderer.bounds.size; }
        }

        void Awake()
        {
            Debug.Log("TableauLayoutSwitch.Awake()");
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            time += Time.deltaTime;
            // PingPong mirrors time around 1: at 0.5 and 1.5 seconds both give 0.5, alpha 0.45.
            var pingpong = Mathf.PingPong(time, 1.0f);
            spriteRenderer.color = Color.Lerp(source, target, pingpong);

            switch (state)
            {
                case State.GoDark:
                    // Switching state makes the callback run once even though time keeps growing.
                    if (time >= 1.0f)
                    {
                        state = State.GoLight;
                        callback?.Invoke();
                    }
                    break;

                case State.GoLight:
                    if (time >= 2.0f)
                    {
                        GameObject.Destroy(this.gameObject);
                    }
                    break;
            }
        }
    }
}
