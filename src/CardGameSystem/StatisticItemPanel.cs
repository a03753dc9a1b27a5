/*
 * A single label and value row in the statistics screen; Text and Value read and write the two
 * text fields directly.
 */
using UnityEngine;
using TMPro;

namespace CardGameSystem
{
    public class StatisticItemPanel : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textValue;

        public string Text { get { return textName.text; } set { textName.text = value; } }
        public string Value { get { return textValue.text; } set { textValue.text = value; } }
    }
}
