/*
 * Once, in Awake, sizes its RectTransform to the sum of its children's preferred widths and
 * heights, read from each child's ILayoutElement. An axis with auto-size turned off keeps its
 * original size. Example: children with preferred heights 40 and 60 give a height of 100. With no
 * layout children, both axes become zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIRectTransformAutoSize : MonoBehaviour
    {
		private RectTransform rectTransform;
		public bool autoSizeWidth = true;
		public bool autoSizeHeight = true;
		
		private void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
			CalculateSize();
		}
		
		private void CalculateSize()
		{
			var originalSize = rectTransform.sizeDelta;
			var newSize = Vector2.zero;
			
			for(var Index = 0; Index < transform.childCount; ++Index)
			{
				var layout = transform.GetChild(Index).GetComponent<ILayoutElement>() as ILayoutElement;
				
				if (rectTransform != null && layout != null)
				{
					if (autoSizeWidth)
					{
						newSize.x += layout.preferredWidth;
					}
					else
					{
						newSize.x = originalSize.x;
					}
					
					if (autoSizeHeight)
					{
						newSize.y += layout.preferredHeight;
					}
					else
					{
						newSize.y = originalSize.y;
					}
				}
			}		
			
			rectTransform.sizeDelta = newSize;
		}
    }
}
