/*
 * Keeps a SpriteRenderer showing the current game theme's sprite named by ThemeAssets.ItemName. It
 * sets the sprite on Awake and on each ThemeChanged, and subscribes only when a SpriteRenderer
 * exists.
 */
using UnityEngine;

namespace CardGameSystem.Theme
{
    public class ThemeSpriteColor : MonoBehaviour
    {
        public ThemeAssets Assets;
        SpriteRenderer spriteRenderer;

        void OnDestroy()
        {
            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }
        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
                SetImage();
            }
        }
        void SetImage()
        {
            // Only a null asset is skipped; an empty ItemName is still looked up in the game-theme
            // bundle.
            if (spriteRenderer != null && Assets != null)
            {
                spriteRenderer.sprite = ThemeManager.Instance.GetGameTheme(Assets.ItemName);
            }
        }
        void ThemeManager_ThemeChanged()
        {
            SetImage();
        }
    }
}
