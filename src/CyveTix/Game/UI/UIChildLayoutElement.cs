/*
 * On Start, copies contentRect's height into this object's LayoutElement preferred height, so a
 * parent layout sizes it to that content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    [Serializable]
    public class UIChildLayoutElement : MonoBehaviour
    {
		[SerializeField] public RectTransform contentRect;
		[SerializeField] public float maxHeight;
		
		private void Start()
		{
			var layout = GetComponent<LayoutElement>();
			
			layout.preferredHeight = contentRect.sizeDelta.y;
		}
    }
}
