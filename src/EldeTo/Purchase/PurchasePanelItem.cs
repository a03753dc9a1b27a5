/*
 * Shows one catalog item as a row with an icon, a title, a description, and either a price with a
 * buy button or an owned label. Buy starts an asynchronous purchase in the row's currency. On
 * success the row refreshes itself and calls the action given by its parent panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using EldeTo.Economy;
using EldeTo.Localization;
using UnityEngine.Events;

namespace EldeTo.Purchase
{
    public class PurchasePanelItem : MonoBehaviour
    {
        /// <summary>
        /// This field is shared by all rows: each Awake overwrites it with the newest row, and any
        /// row's OnDestroy sets it to null. Buy's result callback checks it before touching the UI.
        /// </summary>
        private static PurchasePanelItem Instance;

        public Image iconImage;
        public TMPro.TextMeshProUGUI title;
        public TMPro.TextMeshProUGUI description;
        public TMPro.TextMeshProUGUI price;
        public Transform buyButton;

        CatalogItem catalogItem;
        string Currency;
        UnityAction PanelAction;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// The icon is hidden when the item has no sprite. UpdateButtonState needs catalogItem and
        /// Currency to be set first.
        /// </summary>
        public void Setup(UnityAction action, CatalogItem item, string currency)
        {
            PanelAction = action;
            catalogItem = item;
            Currency = currency;

            iconImage.gameObject.SetActive(item.Sprite != null);
            iconImage.sprite = item.Sprite;
            title.text = item.GetTitle();
            description.text = item.GetDescription();

            UpdateButtonState();
        }

        void UpdateButtonState()
        {
            if (!EconomyService.IsItemOwned(catalogItem.ItemId))
            {
                buyButton.gameObject.SetActive(true);

                // Real money uses the item's formatted price string, while a virtual currency
                // shows the raw decimal amount, for example 250 for a price of 250.
                if (Currency == "RM")
                {
                    price.text = catalogItem.GetPrice(Currency);
                }
                else
                {
                    decimal vc = catalogItem.GetPriceValue(Currency);
                    price.text = vc.ToString();
                }
            }
            else
            {
                buyButton.gameObject.SetActive(false);
                price.text = LocalizationService.Translate("Owned");
            }
        }

        void UpdateParentPanel()
        {
            var callback = PanelAction;
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        public void Buy()
        {
            // When the buy button is hidden, as it is for owned items, Buy does nothing.
            if (buyButton.gameObject.activeSelf)
            {
                SoundPlayer.PlaySound(0, 1.0f);
                EconomyService.PurchaseItem(catalogItem.ItemId, Currency, (result) => 
                {
                    if (Instance != null)
                    {
                        UpdateButtonState();
                        UpdateParentPanel();
                    }
                },
                (error) => 
                {
                    // A cancellation by the user ends silently; any other error is shown in a
                    // dialog.
                    if (error.ErrorCode != ServiceErrorCode.UserCancelled)
                    {
                        MessageDialog.Show(null, "Purchase Error", error.ErrorMessage, new string[] { "OK" }, null);
                    }
                });
            }
        }
    }
}
