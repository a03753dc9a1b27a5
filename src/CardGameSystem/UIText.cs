/*
 * Exposes the text and color of a serialized TextMeshProUGUI through this component. textMesh must
 * be assigned in the inspector, because both properties read and write it directly.
 */
using UnityEngine;
using TMPro;

namespace CardGameSystem
{
    public class UIText : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI textMesh;

        public string text
        {
            get
            {
                return textMesh.text;
            }
            set
            {
                textMesh.text = value;
            }
        }

        public Color color
        {
            get
            {
                return textMesh.color;
            }

            set
            {
                textMesh.color = value;
            }
        }
    }
}
