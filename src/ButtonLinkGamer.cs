/*
 * Sets the button's sprite once at startup from the configured store. Amazon, Apple, Google Play
 * and Windows use imageOptions slots 0 to 3. Any other store value leaves the sprite unchanged.
 */
using EldeTo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the store-specific badge for the configured dravodore store.
/// </summary>
public class ButtonLinkGamer : MonoBehaviour
{
    public Image buttonImage;
    public Sprite[] imageOptions;

    private void Start()
    {
        switch (EconomySettings.Settings.Store)
        {
            case DravodoreStore.Amazon:           buttonImage.sprite = imageOptions[0]; break;
            case DravodoreStore.AppleStore:       buttonImage.sprite = imageOptions[1]; break;
            case DravodoreStore.GooglePlay:       buttonImage.sprite = imageOptions[2]; break;
            case DravodoreStore.Windows:          buttonImage.sprite = imageOptions[3]; break;
        }
    }
}
