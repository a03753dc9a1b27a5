/*
 * Text element for one chooser row, with an Id that the chooser's click listener sends back as the
 * response.
 */
using TMPro;
using UnityEngine;

namespace CardGameSystem
{
    public class ChooseDialogItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textName;

        public string Text
        {
            get { return textName.text; }
            set { textName.text = value; }
        }

        public int Id { get; set; }
    }
}
