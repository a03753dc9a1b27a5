/*
 * Holds one card preview in the theme panel; Theme reads and writes the sprite of themeImage,
 * which ThemeBItemPanel fills after its bundle loads.
 */
using UnityEngine;


using UnityEngine.UI;


namespace CardGameSystem
{
    public class ThemeBItemSlot : MonoBehaviour
    {
        public bool Selected { get; set; }

        Image selectionImage;
        public Image themeImage;

        public Sprite Theme
        {
            get { return themeImage.sprite; }
            set { themeImage.sprite = value; }
        }

        private void Awake()
        {
            selectionImage = GetComponent<Image>();
        }
    }
}
