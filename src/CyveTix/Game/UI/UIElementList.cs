/*
 * A registry asset of UI element prefabs, loaded from Resources as "UIElementList" and cached in a
 * static field. FindElement returns the prefab whose exact runtime type is T, and CreateElement
 * instantiates a copy of that prefab. Because matching is by exact type, a subclass prefab never
 * satisfies a request for its base type, and the first match in list order wins.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
	[CreateAssetMenu(fileName = "UIElementList", menuName = "UIElementList", order = 1)]
	[System.Serializable]
	public class UIElementList : ScriptableObject
    {
		private static UIElementList elements = null;
		
		[Header("Included UI Elements")]		
		[SerializeField] private List<UIElement> mElements = new List<UIElement>();
				
		public static UIElementList Elements
		{
			get
			{
				// A failed or empty load leaves the cache null, so the next access tries to load
				// again.
				if (elements == null)
				{
					try
					{
						elements = Resources.Load<UIElementList>("UIElementList");						
					}
					catch(System.Exception ex)
					{
						Debug.Log("Failed to load economy settings: " + ex.Message);
					}
				}
				
				return elements;
			}
		}
		
		private UIElement Find(System.Type type)
		{
			foreach (var Element in mElements)
			{
				if (Element.GetType() == type)
				{
					return Element;
				}
			}
			
			return null;
		}
		
		private T Create<T>() where T : UIElement
		{
			var Element = Find(typeof(T)) as T;
			
			if (Element != null)
			{
				// Instantiating the component clones its whole GameObject and returns the matching
				// component on the clone.
				var Widget = Instantiate(Element) as UIElement;
				return Widget as T;
			}
			
			return null;
		}
		
		public static T FindElement<T>() where T : UIElement
		{
			return Elements.Find(typeof(T)) as T;
		}		
		
		public static T CreateElement<T>() where T : UIElement
		{
			return Elements.Create<T>();
		}
	}
}
