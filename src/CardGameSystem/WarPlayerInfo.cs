/*
 * Exposes a TextMeshPro label's text as a property that other components can read and set.
 */
using UnityEngine;
using TMPro;

namespace CardGameSystem
{
    public class WarPlayerInfo : MonoBehaviour
    {
        public TextMeshProUGUI textInfo;

        public string text
        {
            get
            {
                return textInfo.text;
            }
            set { textInfo.text = value; }
        }
    }
}
