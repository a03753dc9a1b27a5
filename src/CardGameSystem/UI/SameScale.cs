/*
 * Copies a chosen transform's local scale onto this object every frame so the two stay the same
 * size.
 */
using UnityEngine;

namespace CardGameSystem.UI
{
    public class SameScale : MonoBehaviour
    {
        public Transform parent;

        private void Update()
        {
            if(parent != null)
            {
                transform.localScale = parent.localScale;
            }
        }
    }
}
