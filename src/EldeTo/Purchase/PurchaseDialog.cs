// The store as a dialog over the current scene: a purchase row for each item of the given groups that a given currency buys; closing answers -1 (written from its caller in WordSnackGameManager, after PurchasePanel).
using UnityEngine;
using UnityEngine.Events;
using CyveTix.Game.UI;
using EldeTo.Economy;

namespace EldeTo.Purchase
{
    public class PurchaseDialog : UIModalDialog
    {
        public PurchasePanelItem BasePanel;
        public Transform ItemPanel;

        string[] currencies;
        string[] groupNames;

        public static void Show(string[] currencies, string[] groupNames, UnityAction<int> callback)
        {
            PurchaseDialog dlg = UIElementList.CreateElement<PurchaseDialog>();

            if (dlg != null)
            {
                dlg.currencies = currencies;
                dlg.groupNames = groupNames;
                dlg.callbackResponse = callback;
                dlg.Show();
            }
        }

        /// <summary>
        /// Free items and items the currency cannot buy are left out, as on the store screen.
        /// </summary>
        protected override void Initialize()
        {
            foreach (string currency in currencies)
            {
                foreach (string groupName in groupNames)
                {
                    CatalogGroup group = EconomyService.GetCatalogGroup(groupName);
                    if (group != null)
                    {
                        foreach (CatalogItem item in group.items)
                        {
                            if (item.PurchaseType != PurchaseType.Free && item.CanBePurchasedWithCurrency(currency))
                            {
                                PurchasePanelItem row = Instantiate(BasePanel);
                                row.Setup(null, item, currency);
                                row.transform.SetParent(ItemPanel, false);
                            }
                        }
                    }
                }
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
    }
}
