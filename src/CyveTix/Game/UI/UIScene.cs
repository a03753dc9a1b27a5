/*
 * A scene root that marks itself as the current scene and registers as a UIManager event listener.
 * While it is the top listener, Escape fires its back-button event, but only if Inspector
 * listeners are assigned. Interactable reads and sets the CanvasGroup. The static helpers read the
 * scene stack from UIManager and start transitions through UISceneTransition with a fade colour
 * and duration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
	[RequireComponent(typeof(CanvasGroup))]
    public class UIScene : UIElement, UIEventListener
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened scene wins. It is never cleared here.
        /// </summary>
        public static UIScene current { get; private set; }
		
		private CanvasGroup canvasGroup;
		
		[Header("Scene Switch Properties")]
		public Color SceneSwitchColor = Color.black;
		public float SceneSwitchTime = 1.0f;
		
        [System.Serializable]
        public class BackButtonEvent : UnityEvent { }

		[Header("")]
		[FormerlySerializedAs("BackButton")]
		[SerializeField]
		private BackButtonEvent m_BackButton = new BackButtonEvent();

        public bool Interactable
        {
            get
            {
                // Reads as false when there is no canvas group.
                return canvasGroup != null ? canvasGroup.interactable : false;
            }
            set
            {
				if (canvasGroup != null)
				{
	                canvasGroup.interactable = value;
				}
            }
        }
		
        void UIEventListener.OnEvent(Event @event)
        {
            switch (@event.type)
            {
                case EventType.KeyDown:
               		if (@event.keyCode == KeyCode.Escape)
                    {
                        if (m_BackButton.GetPersistentEventCount() > 0)
                        {
                            @event.Use();
                                m_BackButton.Invoke();
                        }
					}
					break;
			}
        }

        void Awake()
        {
            current = this;
            UIManager.Instance.AddEventListener(this);

			canvasGroup = GetComponent<CanvasGroup>();			
			// RequireComponent normally supplies the group; this adds one if it is missing anyway.
			if (canvasGroup == null)
			{
				canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
			}
        }

		#region Scene Stack Implementation		
		public static string CurrentScene
		{
			get
			{
				return UIManager.Instance.CurrentScene;
			}
		}
		
		public static string PreviousScene
		{
			get
			{
				return UIManager.Instance.PreviousScene;
			}
		}

        void OnDisable()
        {
            UIManager.Instance.RemoveEventListener(this);
        }

		public void SwitchScene(string scene)
		{
        	SoundPlayer.PlaySound(0);
			
			UISceneTransition.SwitchScene(scene, SceneSwitchColor, SceneSwitchTime);
		}
		
		/// <summary>
		/// A null colour means black, and the fade lasts one second unless another time is given.
		/// </summary>
		public static void LoadScene(string scene, Color? color = null, float time = 1.0f)
		{
			var ColorValue = color.HasValue ? color.Value : Color.black;
			UISceneTransition.SwitchScene(scene, ColorValue, time);
		}
		
		/// <summary>
		/// Requests a transition to a null scene name with black and a one-second fade.
		/// </summary>
		public static void GoBack()
		{
			LoadScene(null);
		}
		#endregion
    }
}
