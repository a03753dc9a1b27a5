/*
 * Modal dialog that shows a title and one jewel sprite picked by index. Show stores the arguments
 * on a newly created element, and Initialize applies them. Close answers the caller with -1.
 */
using UnityEngine;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
	public class JewelDialog : UIModalDialog
	{
		public static JewelDialog Show(string title, int activeJewel, string[] buttons, UnityAction<int> callback)
		{
            JewelDialog jewel = UIElementList.CreateElement<JewelDialog>();
			if (jewel != null)
			{
				jewel.activeJewel = activeJewel;
                jewel.title = title;
                jewel.buttons = buttons;
                jewel.callbackResponse = callback;
                jewel.Show();
			}

            return jewel;
		}

        public TextMeshProUGUI textTitle;

        public Image jewel;
        public Sprite[] jewelList;

        private string title;
        private string[] buttons;
        private int activeJewel;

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
            // activeJewel must be a valid index into jewelList; the month panel passes 0, 1 or 2.
            jewel.sprite = jewelList[activeJewel];

            textTitle.text = title;
		}
	}
}
