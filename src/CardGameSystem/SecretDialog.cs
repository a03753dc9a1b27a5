/*
 * Shows a modal dialog with a title and a crown image and text picked at random each time it is
 * created. Show stores the title and callback, Close reports -1, and Selected reports the index it
 * is given.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class SecretDialog : UIModalDialog
    {
        public TextMeshProUGUI textTitle;
        public TextMeshProUGUI textInfo;
        public Image crownImage;

        /// <summary>
        /// crownSprites and crownTexts are paired by index, so crownTexts needs at least as many
        /// entries as crownSprites.
        /// </summary>
        public Sprite[] crownSprites;
        public string[] crownTexts;

        string title;
        string[] buttons;

        public static void Show(string title, string[] buttons, UnityAction<int> callback)
        {
            var dialog = UIElementList.CreateElement<SecretDialog>();
            if(dialog != null)
            {
                dialog.title = title;
                dialog.buttons = buttons;
                dialog.callbackResponse = callback;
                dialog.Show();
            }
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        public void Close()
        {
            SendResponse(-1);
        }

        private void Awake()
        {
            // The integer form of Random.Range excludes the upper bound, so the index is always a
            // valid sprite index; an empty crownSprites array would fail here.
            int index = Random.Range(0, crownSprites.Length);
            textTitle.text = title;
            crownImage.sprite = crownSprites[index];
            textInfo.text = crownTexts[index];
        }

        void Selected(int index)
        {
            SendResponse(index);
        }
    }
}
