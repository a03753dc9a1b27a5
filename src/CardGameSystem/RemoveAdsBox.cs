/*
 * Shows the remove-ads offer with its price, following the same pattern as PremiumUserBox.
 * Purchase sends 0, Close sends -1 and Premium sends 1, and each first logs a "Purchase" analytics
 * event under the "Remove Ads" key. MainScene.OpenStore buys on 0 and switches to the premium
 * offer on 1.
 */
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using I2.Loc;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace CardGameSystem
{
  public class RemoveAdsBox : UIModalDialog
  {
    public TextMeshProUGUI textPrice;
    private string price;

    public static void Show(string price, UnityAction<int> callback)
    {
      RemoveAdsBox dlg = UIElementList.CreateElement<RemoveAdsBox>();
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
      var myEvent = new Dictionary<string, object>() { { "Remove Ads", "close" } };
      Analytics.CustomEvent("Purchase", myEvent);
      SendResponse(-1);
    }

    public void Premium()
    {
        var myEvent = new Dictionary<string, object>() { { "Remove Ads", "premium" } };
        Analytics.CustomEvent("Purchase", myEvent);
        SendResponse(1);
    }

    public void Purchase()
    {
      var myEvent = new Dictionary<string, object>() { { "Remove Ads", "buy" } };
      Analytics.CustomEvent("Purchase", myEvent);
      SendResponse(0);
    }
  }
}
