/*
 * Shows one notification panel at a time and queues any further requests. The first Show creates
 * the panel, records it in the static Instance and applies the static colors. While that instance
 * exists, later calls only add a NotifyMessage to the shared list and return null. HasMessage and
 * SetMessage report and take the oldest queued message, first in first out, and show it on the
 * same panel. OnDestroy clears Instance so that the next Show creates a new panel.
 */
using System.Collections.Generic;
using CyveTix.Game.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ZalveTia
{
    public class NotifyPanel : UINotification
    {
        static NotifyPanel         Instance = null;
        protected static List<NotifyMessage> Messages = new List<NotifyMessage>();
        public    static NotifyPosition   Position = NotifyPosition.Top;
        public static  Color?         Color;
        public static  Color?         TextColor;
        public  TextMeshProUGUI textNotify;
        public  Image           backImage;
        //-[ Static Methods ]------------
        public static NotifyPanel Show(string notify, NotifyPosition position, float time, UnityAction callback = null)
        {
            if (Instance==null)
            {
                var instance = UIElementList.CreateElement<NotifyPanel>();
                if (instance!=null)
                {
                    Instance           = instance;
                    instance.Message   = notify;
                    instance.NotifyTime = time;
                    instance.NotifyPos = position;
                    // The colors are read from the statics only here. Queued messages reuse
                    // whatever colors the panel already holds.
                    instance.BackgroundColor = Color;
                    instance.FontColor       = TextColor;
                    instance.Callback  = callback;
                    instance.Show();
                }
                return instance;
            }
            else
            {
                // Each queued entry keeps its own position, callback and time.
                Messages.Add(new NotifyMessage(){message = notify, position = position, callback = callback, time = time});
            }
            return null;
        }
        //---[ Monobehaviour ]--------------
        void OnDestroy()
        {
            Instance = null;
        }
        //--[ Utility class ]--------
        protected override bool HasMessage()
        {
            return Messages.Count > 0;
        }

        /// <summary>
        /// Takes the first queued entry, removes it and shows it on this panel. The list must not
        /// be empty, or Messages[0] throws.
        /// </summary>
        protected override void SetMessage()
        {
            Message    = Messages[0].message;
            NotifyPos  = Messages[0].position;
            Callback   = Messages[0].callback;
            Messages.RemoveAt(0);
            Show();
        }

        protected override void Initialize()
        {
            textNotify.text = Message;
            if (FontColor!=null)
            {
                textNotify.color = (Color)FontColor;
            }

            if (BackgroundColor!=null)
            {
                backImage.color = (Color) BackgroundColor;
            }
        }
        protected class NotifyMessage
        {
            public string message;
            public NotifyPosition position;
            public float time;
            public UnityAction callback;
        }
    }
}
