/*
 * Shows a deck mark: the Image gets the theme's deck-mark sprite, and a child TextMeshProUGUI
 * shows DeckId. Colour and sprite are set on Awake and again on each ThemeManager.ThemeChanged.
 * That happens only when an Image was found, since only then is the handler subscribed. With
 * themeType set to 0 in both setters, the image is white, the text is half-transparent black, and
 * the text uses fontMaterials[0].
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem.Theme
{
    [RequireComponent(typeof(Image))]
    public class ThemeDeckMark : MonoBehaviour
    {
        public string DeckId;

        public Material[] fontMaterials;

        Image image;
        TextMeshProUGUI markText;

        /// <summary>
        /// Index 0 is opaque white, 1 is half-transparent white and 2 is half-transparent black.
        /// </summary>
        Color[] colors = new Color[3] { Color.white, new Color(1, 1, 1, 0.5f), new Color(0, 0, 0, 0.5f) };

        void OnDestroy()
        {
            // ThemeChanged is static, so the handler is removed on destroy to keep the event from
            // calling into a destroyed component.
            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }
        void Awake()
        {
            // Get Image from Card Back Template
            image = GetComponent<Image>();
            if (image != null)
            {
                ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
            }


            // Get Text from Card Back Template
            markText = GetComponentInChildren<TextMeshProUGUI>();
            if (markText != null)
            {
                markText.text = DeckId;
            }

            // DeckId is copied into the text once, here; theme changes only refresh colour and
            // sprite.
            SetColor();
            SetImage();

        }

        void SetColor()
        {
            int themeType = 0;

            if (image != null)
            {
                image.color = colors[themeType];
            }
            if (markText != null)
            {
                // Index 0 for the image becomes 2 for the text, giving dark text over a white
                // mark.
                if (themeType == 0)
                    themeType = 2;

                markText.color = colors[themeType];
            }

        }

        void SetImage()
        {
            if (image != null)
            {
                // Reading ThemeManager.Instance creates the manager on first use, which binds and
                // starts loading the theme bundles.
                image.sprite = ThemeManager.Instance.GetThemeDeckMark();
                image.type = Image.Type.Simple;
            }


            if (markText != null)
            {
                // The font material is touched only when at least two materials are assigned; with
                // fewer, the text keeps its current material.
                if (fontMaterials.Length > 1)
                {
                    int themeType = 0;

                    if (themeType == 0)
                    {
                        markText.fontMaterial = fontMaterials[0];
                    }
                    else
                    {
                        markText.fontMaterial = fontMaterials[1];
                    }
                }
            }

        }

        void ThemeManager_ThemeChanged()
        {
            SetColor();
            SetImage();
        }


    }
}
