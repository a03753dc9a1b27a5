/*
 * Exposes the text of the serialized TextMeshPro label as a plain string property, so callers can
 * set a section heading's title without touching the label directly.
 */
using TMPro;
using UnityEngine;

namespace CardGameSystem {
    public class StatisticTitlePanel : MonoBehaviour {
        [SerializeField] public TextMeshProUGUI textName;

        public string Text {
            get { return textName.text; }
            set { textName.text = value; }
        }
    }
}
