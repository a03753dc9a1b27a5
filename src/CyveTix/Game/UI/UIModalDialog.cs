/*
 * The base for modal dialogs. A static counter tracks how many dialogs are shown and is exposed as
 * IsOpen. A subclass calls Show, which counts the dialog, runs the Initialize and ShowDialog hooks
 * and plays the open sound. SendResponse accepts only the first button choice and runs HideDialog.
 * When the object is destroyed outside of application quit, the callback receives the selected
 * button, the dialog leaves the UIManager listener stack, and DestroyDialog uncounts it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using CyveTix.Game.Notification;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
	public class UIModalDialog : UIElement, UIEventListener
	{
		/// <summary>
		/// Shared by all dialogs, so IsOpen is true while any shown dialog has not been destroyed.
		/// </summary>
		private static int Counter = 0;
			
		protected UnityAction<int> callbackResponse;
		
		protected Animator animator;
		
		bool m_responseSended = false;
		
		bool m_ready = false;
		
		bool m_counted = false;
		
		/// <summary>
		/// Stays -1 when the dialog is destroyed before any response, and the callback receives
		/// that -1.
		/// </summary>
		protected int m_selectedButton = -1;
		
		[Serializable]
		public class BackButtonEvent : UnityEvent { }
		
		[FormerlySerializedAs("BackButton")]
		[SerializeField]
		private BackButtonEvent m_BackButton = new BackButtonEvent();

		public static bool IsOpen { get { return Counter > 0; } }
		
		protected virtual void Initialize()
		{
		}
		
		protected virtual void ShowDialog()
		{			
		}
		
		protected virtual void HideDialog()
		{						
		}
		
		protected virtual void DestroyDialog()
		{
			// m_counted guarantees each shown dialog decrements the counter at most once, even if
			// DestroyDialog runs again.
			if (m_counted)
			{
				m_counted = false;
				--Counter;
			}
			Destroy(gameObject);
		}
		
		protected Image backgroundImage;		
		/// <summary>
		/// Alpha on a 0–255 scale, applied to a child named "Background". The default 180 becomes
		/// about 0.71.
		/// </summary>
		public static int Opaque = 180;
		
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);

			var background = transform.Find("Background");
			
			if (background != null)
			{
				backgroundImage = background.GetComponent<Image>();
			}
			
			if (backgroundImage != null)
			{
				var color = backgroundImage.color;
				color.a = Opaque / 255.0f;
				backgroundImage.color = color;
			}
			
			animator = GetComponent<Animator>();	
			var canvasgroup = GetComponent<CanvasGroup>();
			
			if (canvasgroup != null)
			{
				// The canvas group starts fully transparent.
				canvasgroup.alpha = 0;
			}
		}	
		
		protected void Show()
		{
			++Counter;
			m_counted = true;
			Initialize();
			ShowDialog();
			PlayOpenSound();
		}
		
		bool isQuitting = false;
		private void OnApplicationQuit()
		{			
			isQuitting = true;
		}
		
		/// <summary>
		/// OnApplicationQuit runs before OnDestroy during quit. Skipping then avoids the callback
		/// and avoids UIManager.Instance, which would build a new manager if the old one is already
		/// gone.
		/// </summary>
		private void OnDestroy()
		{
			if (!isQuitting)
			{				
				if (callbackResponse != null)
				{	
					callbackResponse(m_selectedButton);
				}				
	
			UIManager.Instance.RemoveEventListener(this);
				DestroyDialog();
			}
		}
		
		/// <summary>
		/// Registers in Start rather than Awake, and only once, guarded by m_ready.
		/// </summary>
		void Start()
        {
            if (!m_ready)
            {
                m_ready = true;

                UIManager.Instance.AddEventListener(this);
			}
		}
		
        void UIEventListener.OnEvent(Event @event)
        {
            switch (@event.type)
            {
                case EventType.KeyDown:
               		if (@event.keyCode == KeyCode.Escape)
                    {
                        // GetPersistentEventCount counts only listeners assigned in the Inspector.
                        // With none, Escape is neither used nor handled, and listeners added from
                        // code are never invoked here.
                        if (m_BackButton.GetPersistentEventCount() > 0)
                        {
                            @event.Use();
                                m_BackButton.Invoke();
                        }
					}
					break;
			}
        }

		public AudioClip menuOpenSound;
		public AudioClip menuCloseSound;
		public AudioClip menuButtonSound;
		
		protected void PlayButtonSound()
		{
			if (menuButtonSound != null)
			{
				SoundPlayer.PlaySound(menuButtonSound);
			}
		}
	
		protected void PlayOpenSound()
		{
			if (menuOpenSound != null)
			{
				SoundPlayer.PlaySound(menuOpenSound);
			}
		}	
		
		protected void PlayCloseSound()
		{
			if (menuCloseSound != null)
			{
				SoundPlayer.PlaySound(menuCloseSound);
			}
		}		
		
		/// <summary>
		/// The first call wins, and later calls are ignored. The button sound plays before
		/// HideDialog and the close sound after it.
		/// </summary>
		public void SendResponse(int value)
		{
			if (!m_responseSended)
			{
				PlayButtonSound();
				m_responseSended = true;
				m_selectedButton = value;
				HideDialog();
				
				PlayCloseSound();
			}
		}			
	}
}
