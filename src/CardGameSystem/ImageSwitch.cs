/*
 * Sets the sprite of the Image on the same object from a name-to-sprite dictionary, using the item
 * name of the assigned theme assets as the key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

namespace CardGameSystem
{
    public class ImageSwitch : MonoBehaviour,IImageSwitch
    {
        public ThemeAssets Assets;
        Image image;

        public void SetImage(int index, IDictionary<string, Sprite> images)
        {
            if(image != null && Assets != null)
            {
                // A missing key clears the sprite instead of keeping the old one; the index
                // argument is not used.
                image.sprite = images.ContainsKey(Assets.ItemName) ? images[Assets.ItemName] : null;
            }
        }

        void Awake()
        {
            image = GetComponent<Image>();
        }
    }
}
