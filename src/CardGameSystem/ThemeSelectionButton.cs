/*
 * Stores a theme selection button's item range and view state, and looks up its Image and child
 * TextMeshPro text on each access instead of caching them.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

namespace CardGameSystem
{
    [HideMonoScript]
    public class ThemeSelectionButton : MonoBehaviour
    {
        public int itemBegan;
        public int itemCount;
        public int viewState;

        [ShowInInspector]
        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        [ShowInInspector]
        public TextMeshProUGUI text
        {
            get { return GetComponentInChildren<TextMeshProUGUI>(); }
        }
    }
}
