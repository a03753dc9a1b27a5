// One button of the choice boxes and dialogs: a Button with its label and a LayoutElement that gives its row height (written from its callers).
using TMPro;
using UnityEngine;

namespace CardGameSystem
{
    public class ChooseBoxButton : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textName;

        public string Text
        {
            get { return textName.text; }
            set { textName.text = value; }
        }
    }
}
