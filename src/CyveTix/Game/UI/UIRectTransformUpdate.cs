/*
 * When this RectTransform's size changes, looks up IRectTransformUpdate on the parent object and
 * calls UpdateTransform. The lookup repeats on every change, so it follows a reassigned parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIRectTransformUpdate : MonoBehaviour
    {       		
		public GameObject parent;
		private IRectTransformUpdate parentTransform;
	
        private void OnRectTransformDimensionsChange()
        {
			if (parent != null)
			{
				parentTransform = parent.GetComponent<IRectTransformUpdate>();
				
				if (parentTransform != null)
				{
					parentTransform.UpdateTransform();
				}
			}
        }
    }
}
