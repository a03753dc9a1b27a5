/*
 * Serializable settings that pair a UI event type, a mouse button and a key with a UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
	[System.Serializable]
	public class UIEventTrigger
	{
		public UIEventType type;
		public int button;
		
		public KeyCode keyCode = KeyCode.None;
		
		public UnityEvent unityEvent;
	}
}
