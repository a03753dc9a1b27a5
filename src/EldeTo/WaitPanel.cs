// The wait notification shown while a store request runs: it goes when the caller closes it or its time is up (written from its caller).
using CyveTix.Game.UI;
using UnityEngine.Events;

namespace EldeTo
{
    public class WaitPanel : UINotification
    {
        public static WaitPanel Show(NotifyPosition position, float time, UnityAction callback)
        {
            var instance = UIElementList.CreateElement<WaitPanel>();
            if (instance != null)
            {
                instance.NotifyTime = time;
                instance.NotifyPos = position;
                instance.Callback = callback;
                instance.Show();
            }
            return instance;
        }

        public void Close()
        {
            CancelInvoke("Hide");
            Hide();
        }
    }
}
