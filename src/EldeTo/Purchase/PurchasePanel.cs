/*
 * Drives the store screen. Show or ShowAdditive stores the requested currencies, the group filter
 * and a close callback in static fields, then switches to the panel scene; that scene's Awake
 * reads them to fill a group drop list and a currency drop list. Each selection change rebuilds
 * the rows from the catalog, keeping items that are not free and can be bought with the chosen
 * currency, and then refreshes the balance display. Rows call back into UpdateState after a
 * purchase, and OnDestroy clears the static state and restores the event system's drag threshold.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using CyveTix.Game.UI;
using EldeTo.Economy;

namespace EldeTo.Purchase
{
    public class PurchasePanel : MonoBehaviour
    {
        public PurchasePanelItem BasePanel;
        public Transform ItemPanel;
        public PurchaseDropList[] DropMenus;

        public GameObject CurrencySelectionMenu;
        public Transform RestoreButton;
        public TMPro.TextMeshProUGUI CurrencyValue;
        public UnityEngine.UI.Image CurrencyIcon;

        List<string> GroupList = new List<string>();
        List<string> CurrencyList = new List<string>();
        List<PurchasePanelItem> panelItems = new List<PurchasePanelItem>();

        static string[] GroupNames;
        static string[] Currencies;
        static string[] itemIds;
        static string GroupName;
        static System.Action CloseCallback;

        int pixelDragThreshold;

        public static PurchasePanel Instance { get; private set; }

        public static bool IsOpen
        {
            get { return Instance != null; }
        }

        /// <summary>
        /// The parameters go into static fields before the scene switch because the panel instance
        /// created in the new scene reads them in Awake.
        /// </summary>
        public static void Show(string[] currencies = null, string[] groupNames = null, System.Action closeCallback = null)
        {
            if (EconomySettings.Settings != null)
            {
                GroupNames = groupNames;
                Currencies = (currencies != null) ? currencies : new string[] { "RM" };  // Default only Real Money
                CloseCallback = closeCallback;

                UISceneTransition.SwitchScene("PurchasePanel", Color.black, 1.0f);
            }
            else
            {
                ZalveTia.MessageBox.Show("Economy Settings", "Economy settings not defined!", new string[] { "OK" }, null);
            }
        }

        /// <summary>
        /// Same setup as Show; only the scene transition call differs.
        /// </summary>
        public static void ShowAdditive(string[] currencies = null, string[] groupNames = null, System.Action closeCallback = null)
        {
            if (EconomySettings.Settings != null)
            {
                GroupNames = groupNames;
                Currencies = (currencies != null) ? currencies : new string[] { "RM" };  // Default only Real Money
                CloseCallback = closeCallback;

                UISceneTransition.SwitchSceneAdditive("PurchasePanel", Color.black, 1.0f);
            }
            else
            {
                ZalveTia.MessageBox.Show("Economy Settings", "Economy settings not defined!", new string[] { "OK" }, null);
            }
        }

        /// <summary>
        /// This is not a Unity message. It runs only from OnDestroy and releases the static
        /// instance, the item id list, the group name and the currency list.
        /// </summary>
        void Destroy()
        {
            Instance = null;
            itemIds = null;
            GroupName = null;
            Currencies = null;
        }

        private void Awake()
        {
            // Instance is set first, so IsOpen becomes true as soon as the panel scene wakes.
            Instance = this;

            if (EventSystem.current != null)
            {
                // The previous threshold is kept so OnDestroy can put it back. While the panel is
                // open the threshold is 12 pixels, so a touch must move further before it counts
                // as a drag rather than a tap.
                pixelDragThreshold = EventSystem.current.pixelDragThreshold;
                EventSystem.current.pixelDragThreshold = 12;
            }

            RestoreButton.gameObject.SetActive(false); // not supported yet - maybe later!

            // Both drop lists must be filled before MenuItemSelected runs, because it reads the
            // selected group and the selected currency index to build the first rows.
            CreateGroupMenuItems();
            CreateCurrencyMenuItems();
            MenuItemSelected();
        }

        private void OnDestroy()
        {
            Destroy();
            if (EventSystem.current != null)
            {
                EventSystem.current.pixelDragThreshold = pixelDragThreshold;
            }
        }

        void DeletePanelItems()
        {
            // Each row's GameObject is destroyed and the list is emptied, so a rebuild starts with
            // no rows.
            foreach (PurchasePanelItem item in panelItems)
            {
                GameObject.Destroy(item.gameObject);
            }
            panelItems.Clear();
        }

        /// <summary>
        /// Needs itemIds to be set, which MenuItemSelected does. Each id becomes a new copy of
        /// BasePanel parented under ItemPanel. The currency drop list's selected index is used
        /// directly as an index into Currencies, and each row receives UpdateState to call after a
        /// purchase.
        /// </summary>
        void CreatePanelItems()
        {
            DeletePanelItems();

            foreach (string itemId in itemIds)
            {
                CatalogItem item = EconomyService.GetCatalogItem(itemId);
                var panel = Instantiate(BasePanel);
                panel.Setup(UpdateState, item, Currencies[DropMenus[1].SelectedIndex]);
                panel.transform.SetParent(ItemPanel, false);
                panelItems.Add(panel);
            }
        }

        /// <summary>
        /// Rows call this after a successful purchase so the displayed balance is read again.
        /// </summary>
        internal void UpdateState()
        {
            SetupCurrencyPanel();
        }

        /// <summary>
        /// Fills the group drop list. Example: a catalog with groups A and B and no filter gives
        /// All, A, B, with All selected. A filter of B plus a name the catalog lacks gives only B,
        /// because names that are not found are skipped.
        /// </summary>
        void CreateGroupMenuItems()
        {
            GroupList.Clear();

            Catalog catalog = EconomyService.GetCatalog();
            if (catalog != null)
            {
                // Check if list not limited in GroupNames and All option?
                if (catalog.groups.Count > 1 && GroupNames == null)
                {
                    GroupList.Add("All");
                }

                if (GroupNames != null)
                {
                    // Only selected item groups are shown
                    foreach (string groupName in GroupNames)
                    {
                        CatalogGroup catalogGroup = EconomyService.GetCatalogGroup(groupName);
                        if (catalogGroup != null)
                        {
                            GroupList.Add(catalogGroup.Name);
                        }
                    }
                }
                else
                {
                    // All item groups is shown
                    foreach (CatalogGroup group in catalog.groups)
                    {
                        GroupList.Add(group.Name);
                    }
                }
            }

            // With no groups, this drop list keeps its earlier options and gets no selection
            // handler, so only a currency change triggers a rebuild.
            if (GroupList.Count > 0)
            {
                DropMenus[0].Selected = GroupList[0];
                DropMenus[0].Options = GroupList.ToArray();
                DropMenus[0].SelectionChanged = MenuItemSelected;
            }
        }

        void CreateCurrencyMenuItems()
        {
            // Labels are built in the order of Currencies. RM becomes the localized money label, a
            // known virtual currency becomes its plural name, and an unknown code is left out.
            CurrencyList.Clear();

            // Add additional virtual currencies
            foreach (string currency in Currencies)
            {
                if (currency == "RM")
                {
                    CurrencyList.Add(ScriptLocalization.Money);
                }
                else
                {
                    VirtualCurrency vc = EconomySettings.Settings.GetCurrency(currency);
                    if (vc != null)
                    {
                        CurrencyList.Add(vc.Plural);
                    }
                }
            }

            if (CurrencyList.Count > 0)
            {
                DropMenus[1].Selected = CurrencyList[0];
                DropMenus[1].Options = CurrencyList.ToArray();
            }

            // The handler is attached even when no label was added, so selection changes on this
            // list still reach MenuItemSelected.
            DropMenus[1].SelectionChanged = MenuItemSelected;

            // Hide currency selection if there is only one currency
            CurrencySelectionMenu.SetActive(Currencies.Length != 1);
        }

        /// <summary>
        /// For RM the balance text and icon are hidden. When EconomyService.HasCurrency is true,
        /// the player's amount is shown, along with the currency's icon if it has a sprite. In
        /// every other case the text is emptied and the icon hidden, and that includes a selected
        /// index outside Currencies.
        /// </summary>
        void SetupCurrencyPanel()
        {
            if (DropMenus[1].SelectedIndex >= 0 && DropMenus[1].SelectedIndex < Currencies.Length)
            {
                string currency = Currencies[DropMenus[1].SelectedIndex];
                if (currency == "RM")
                {
                    // Disable user coin info for RM
                    CurrencyValue.gameObject.SetActive(false);
                    CurrencyIcon.gameObject.SetActive(false);
                }
                else if (EconomyService.HasCurrency(currency))
                {
                    // Enable user coin info (not real money)
                    CurrencyValue.gameObject.SetActive(true);
                    CurrencyValue.text = EconomyService.GetCurrency(currency).ToString();

                    VirtualCurrency vc = EconomySettings.Settings.GetCurrency(currency);
                    if (vc != null && vc.Sprite != null)
                    {
                        CurrencyIcon.gameObject.SetActive(true);
                        CurrencyIcon.sprite = vc.Sprite;
                    }
                    else
                    {
                        CurrencyIcon.gameObject.SetActive(false);
                    }
                }
                else
                {
                    CurrencyValue.text = string.Empty;
                    CurrencyIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                CurrencyValue.text = string.Empty;
                CurrencyIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the rows from the two selections. Example: group All with currency RM collects
        /// every catalog item that is not Free and passes CanBePurchasedWithCurrency("RM"), while a
        /// named group uses only that group's items. A group literally named All is read as the
        /// all-groups option.
        /// </summary>
        void MenuItemSelected()
        {
            var itemList = new List<string>();
            string group = DropMenus[0].Selected;

            // When the currency index is out of range, itemList stays empty, so the rebuild below
            // removes every row.
            if (DropMenus[1].SelectedIndex >= 0 && DropMenus[1].SelectedIndex < Currencies.Length)
            {
                string currency = Currencies[DropMenus[1].SelectedIndex];
                Debug.Log("Currency: " + currency);

                if (group == "All")
                {
                    // Create items from all groups
                    Catalog catalog = EconomyService.GetCatalog();
                    if (catalog != null)
                    {
                        foreach (CatalogItem item in catalog.GetAllItems())
                        {
                            if (item.PurchaseType != PurchaseType.Free && item.CanBePurchasedWithCurrency(currency))
                            {
                                itemList.Add(item.ItemId);
                            }
                        }
                    }
                }
                else
                {
                    // Create items from selected group
                    CatalogGroup catalogGroup = EconomyService.GetCatalogGroup(group);
                    if (catalogGroup != null)
                    {
                        foreach (CatalogItem item in catalogGroup.items)
                        {
                            if (item.PurchaseType != PurchaseType.Free && item.CanBePurchasedWithCurrency(currency))
                            {
                                itemList.Add(item.ItemId);
                            }
                        }
                    }
                }
            }

            // itemIds is kept in a static field so RestoreItems can later rebuild the same rows.
            itemIds = itemList.ToArray();
            CreatePanelItems();
            SetupCurrencyPanel();
        }

        /// <summary>
        /// Runs the callback given to Show at most once, since clearing it makes later calls do
        /// nothing. The panel scene itself is not closed here.
        /// </summary>
        public void Close()
        {
            if (CloseCallback != null)
            {
                CloseCallback();
                CloseCallback = null;
            }
        }

        /// <summary>
        /// Shows a wait panel with a 15 second value while the restore runs, and both outcomes
        /// close it. On success the current rows are rebuilt, so their owned state is refreshed
        /// before the confirmation dialog appears.
        /// </summary>
        public void RestoreItems()
        {
            SoundPlayer.PlaySound(0, 1.0f);
            WaitPanel waitPanel = WaitPanel.Show(UINotification.NotifyPosition.Center, 15f, null);
            EconomyService.RestoreItems((result) =>
            {
                CreatePanelItems();
                waitPanel.Close();
                MessageDialog.Show(null, "Products Restored", "Products are successfully restored.", new string[] { "OK" }, null);
            }, (error) =>
            {
                waitPanel.Close();
                MessageDialog.Show(null, "Restore Failed", error.ErrorMessage, new string[] { "OK" }, null);
            });
        }
    }
}
