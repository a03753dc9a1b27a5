/*
 * Asset holding a colour array indexed per game theme; out-of-range reads return white.
 */
using UnityEngine;

namespace CardGameSystem
{
    [CreateAssetMenu]
    [System.Serializable]
    public class ThemeColorList : ScriptableObject
    {
        [SerializeField]
        public Color[] colors;

        /// <summary>
        /// Reads colors.Length directly, so a null array throws here.
        /// </summary>
        public int Count { get { return colors.Length; } }

        public Color this[int index]
        {
            get
            {
                return (index >= 0 && index < Count) ? colors[index] : Color.white;
            }
        }
    }
}
