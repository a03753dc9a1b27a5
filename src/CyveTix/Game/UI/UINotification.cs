/*
 * The base for timed, Animator-driven notification panels. Show runs the Initialize hook, sets the
 * animator's Position integer from NotifyPos, runs ShowPanel, sets Visible and schedules Hide for
 * NotifyTime + 0.5 seconds later. Hide runs HidePanel and clears Visible. Delete runs the
 * callback, then either destroys the object or, when a subclass reports another message through
 * HasMessage, restarts the idle animation and loads that message through SetMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
    public class UINotification : UIElement
    {       
        protected string Message { get; set; } 
		protected float NotifyTime { get; set; }
        protected Color? BackgroundColor { get; set; }
        protected Color? FontColor { get; set; }
        protected NotifyPosition NotifyPos { get; set; }

		private Animator animator;
				
        protected UnityAction      Callback;

        private void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            DontDestroyOnLoad(gameObject);
        }

        public enum NotifyPosition
        {
            Top = 0,
            Center,
            Bottom
        }

        /// <summary>
        /// Maps the enum values 0–2 to animator values 1–3. Nothing happens without an animator.
        /// </summary>
        private void SetNotifyPosition(NotifyPosition position)
        {
            if (animator != null)
            {
                switch(position)
                {
                    case NotifyPosition.Top:
                        animator.SetInteger("Position", 1);
                        break;
                        
                    case NotifyPosition.Center:
                        animator.SetInteger("Position", 2);
                        break;

                    case NotifyPosition.Bottom:
                        animator.SetInteger("Position", 3);
                        break;
                }
            }
        }

        protected void Show()
        {
            Initialize();

			SetNotifyPosition(NotifyPos);
            
            ShowPanel();

            if (animator != null)
            {
                animator.SetBool("Visible", true);
            }
            
            // Invoke finds Hide by its name string, so renaming the method breaks the timer.
            // Example: NotifyTime 3 hides after 3.5 seconds.
            Invoke("Hide", NotifyTime + 0.5f);
        }

        protected void Hide()
        {
            HidePanel();

            if (animator != null)
            {
                animator.SetBool("Visible", false);
            }
        }

        protected void Delete()
        {
            if (Callback != null)
            {
                Callback();
            }

            if (!HasMessage())
            {
                Destroy(gameObject);
            }
            else
            {
                // Restarts from the idle state before the next message is loaded and shown.
                animator.Play("NotifyPanel_Idle");
                SetMessage();
            }
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void ShowPanel()
        {
        }

        protected virtual void HidePanel()
        {
        }

        protected virtual bool HasMessage() { return false; }
        protected virtual void SetMessage() { }
    }
}
