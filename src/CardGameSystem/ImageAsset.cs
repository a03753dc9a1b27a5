/*
 * Holds an image name and looks up the Image component on the same object at Start.
 */
using UnityEngine;

using UnityEngine.UI;

namespace CardGameSystem
{
    public class ImageAsset : MonoBehaviour
    {
        public string ImageName;
        Image image;

        void Start()
        {
            image = GetComponent<Image>();
            if (image != null) { }
        }
    }
}
