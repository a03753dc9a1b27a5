/*
 * Button label wrapper; the text property reads and writes textButton, which must be assigned in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

namespace CardGameSystem
{
    [HideMonoScript]
    public class ThemePurchaseDialogButton : MonoBehaviour
    {
        [SerializeField]
        public TextMeshProUGUI textButton;

        [ShowInInspector]
        public string text
        {
            get { return textButton.text; }
            set { textButton.text = value; }
        }
    }
}
