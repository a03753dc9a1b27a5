/*
 * Shows a short notification. Show creates an instance and copies the text, display time and
 * position onto the UINotification base, and Initialize writes Message into the text component.
 */
using CyveTix.Game.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZalveTia
{
    public class NotifyBox : UINotification
    {
        public TextMeshProUGUI textNotify;

        public static void Show(string notify, NotifyPosition position, float time)
        {
            // If no instance can be created, the request is ignored.
            var instance = UIElementList.CreateElement<NotifyBox>();
            if (instance!=null)
            {
                instance.Message    = notify;
                instance.NotifyTime = time;
                instance.NotifyPos  = position;
                instance.Show();
            }
        }

        protected override void Initialize()
        {
            textNotify.text      = Message;
        }
    }
}
