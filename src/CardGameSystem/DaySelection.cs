/*
 * Makes the attached UI image fade its color back and forth between source and target.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class DaySelection : MonoBehaviour
    {
        private UnityEngine.UI.Image image;
        public Color source;
        public Color target;
        private float time;

        private void Start()
        {
            image = GetComponent<UnityEngine.UI.Image>();
        }

        private void Update()
        {
            time += Time.deltaTime;

            // PingPong runs 0 to 1 and back over two seconds, so the color reaches target at 1 s
            // and returns to source at 2 s.
            var value = Mathf.PingPong(time, 1f);
            image.color = Color.Lerp(source, target, value);
        }
    }
}
