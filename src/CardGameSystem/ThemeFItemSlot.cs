/*
 * Copies given sprites into the image components by position, so images needs at least as many
 * entries as the array passed in.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ThemeFItemSlot : MonoBehaviour
    {

        [SerializeField]
        public Image[] images;

        public void Setup(Sprite[] sprites)
        {
            for (int i = 0; i < sprites.Length; i++)
                images[i].sprite = sprites[i];
        }
    }
}
