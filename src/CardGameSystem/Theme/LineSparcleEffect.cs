/*
 * Moves this object to a position chosen by the current theme. useIndex maps a theme index to an
 * entry in positions, and move is added as an offset. Awake places the object once, and Update
 * repositions it whenever ThemeManager's index differs from the stored one.
 */
using UnityEngine;

namespace CardGameSystem.Theme
{
    public class LineSparcleEffect : MonoBehaviour
    {
        public int[] useIndex;
        public Vector3[] positions;
        public Color[] colors;
        public Vector3 move = new Vector3(0, 0, 0);
        private int index;

        private void Awake()
        {
            // Awake does not clamp, so the theme index must already be within useIndex here.
            index = ThemeManager.Instance.ThemeIndex;
            transform.position = positions[useIndex[index]] + move;
        }

        // Update is called once per frame
        void Update()
        {
            if (index != ThemeManager.Instance.ThemeIndex)
            {
                // Out-of-range theme indexes clamp to the last entry: index 5 with three entries
                // uses entry 2.
                index = Mathf.Clamp(ThemeManager.Instance.ThemeIndex, 0, useIndex.Length - 1);
                transform.position = positions[useIndex[index]] + move;
            }
        }
    }
}
