/*
 * Shows the premium offer with its price. Show stores the price and callback on the new dialog
 * before calling Show, so Initialize can render the price. Close sends -1 and Purchase sends 0,
 * and each first records a "Purchase" analytics event under the "Premium" key.
 * MainScene.PremiumUser starts the purchase only on 0.
 */
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using EldeTo;
using I2.Loc;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace CardGameSystem
{
    public class PremiumUserBox : UIModalDialog
    {
        public TextMeshProUGUI textPrice;
        public static PremiumUserBox Instance { get; private set; }

        private string price;


        public static void Show(string price, UnityAction<int> callback)
        {
            PremiumUserBox dlg = UIElementList.CreateElement<PremiumUserBox>();
            if (dlg != null)
            {
                dlg.price = price;
                dlg.callbackResponse = callback;
                dlg.Show();
            }
        }

        protected override void Initialize()
        {
            // The localized ONLY text goes on one line and the price string on the next.
            textPrice.text = ScriptLocalization.ONLY + "\n" + price;
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        public void Close()
        {
            var myEvent = new Dictionary<string, object>() { { "Premium", "close" } };
            Analytics.CustomEvent("Purchase", myEvent);
            SendResponse(-1);
        }

        public void Purchase()
        {
            var myEvent = new Dictionary<string, object>() { { "Premium", "buy" } };
            Analytics.CustomEvent("Purchase", myEvent);
            SendResponse(0);
        }
    }
}
