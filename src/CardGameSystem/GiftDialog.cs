/*
 * Modal dialog that shows a title and one randomly chosen sprite on both card images. The static
 * Show creates the element, stores the arguments on it and shows it. Initialize then applies the
 * stored title and sprites, and Close answers the caller with -1 through the base response.
 */
using UnityEngine;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
	public class GiftDialog : UIModalDialog
	{
		public static GiftDialog Show(string title, Sprite[] sprites, string[] buttons, UnityAction<int> callback)
		{
			GiftDialog gift = UIElementList.CreateElement<GiftDialog>();
			// CreateElement can give null; then nothing is configured and null is returned.
			if (gift != null)
			{
                gift.title = title;
                gift.buttons = buttons;
                gift.spriteList = sprites;
                gift.callbackResponse = callback;
                gift.Show();
			}

            return gift;
		}

        public TextMeshProUGUI textTitle;

        public Image card1;
        public Image card2;
        public Sprite[] spriteList;

        private string title;
        private string[] buttons;

		protected override void HideDialog()
		{
			base.animator.SetBool("Visible", false);
		}

		public void Close()
		{
			base.SendResponse(-1);
		}

        protected override void Initialize()
		{
            // An empty sprite list leaves both card images as they were; otherwise both get the
            // same randomly picked sprite.
            if (spriteList.Length > 0)
            {
                int index = Random.Range(0, spriteList.Length);
                card1.sprite = spriteList[index];
                card2.sprite = spriteList[index];
            }

            textTitle.text = title;
		}
	}
}
