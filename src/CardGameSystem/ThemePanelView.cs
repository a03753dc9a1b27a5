/*
 * Collects the ImageSwitch components on this object and its children, and asks each to take its
 * image for the given theme index from the sprite dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ThemePanelView : MonoBehaviour
    {
        private List<ImageSwitch> images = new List<ImageSwitch>();

        public void Setup(int index, IDictionary<string, Sprite> imList)
        {
            images.AddRange(GetComponents<ImageSwitch>());

            images.AddRange(GetComponentsInChildren<ImageSwitch>());

            foreach (ImageSwitch im in images)
            {
                im.SetImage(index, imList);
            }
        }
    }
}
