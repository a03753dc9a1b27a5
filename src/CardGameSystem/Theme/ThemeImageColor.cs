/*
 * Applies the current game theme to an Image. The sprite is looked up by ThemeAssets.ItemName in
 * the game-theme bundle, and the tint is picked from ColorList by ThemeManager.ThemeIndex. Both
 * are applied on Awake and on every ThemeChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem.Theme
{
    public class ThemeImageColor : MonoBehaviour
    {
        public ThemeAssets Assets;
        public ThemeColorList ColorList;

        Image image;

        void OnDestroy()
        {
            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }
        void Awake()
        {
            image = GetComponent<Image>();
            if (image != null)
            {
                // The handler is subscribed only when an Image exists; it is removed in OnDestroy.
                ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
                SetImage();
                SetColor();
            }
        }

        void SetColor()
        {
            if (image != null && ColorList != null)
            {
                var colorIndex = ThemeManager.Instance.ThemeIndex;

                // An index outside the list leaves the image's current colour unchanged instead of
                // falling back to white.
                if (colorIndex >= 0 && colorIndex < ColorList.Count)
                {
                    image.color = ColorList[colorIndex];
                }
            }
        }
        void SetImage()
        {
            // A missing asset or an empty ItemName skips the lookup and keeps the current sprite.
            if (image != null && Assets != null && string.IsNullOrEmpty(Assets.ItemName) == false)
            {
                image.sprite = ThemeManager.Instance.GetGameTheme(Assets.ItemName);
            }
        }

        void ThemeManager_ThemeChanged()
        {
            SetImage();
            SetColor();
        }
    }
}
