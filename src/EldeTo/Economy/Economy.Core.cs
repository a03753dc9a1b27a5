/*
 * Static entry point the game uses for catalog lookups, currencies, virtual goods, owned items,
 * user data, statistics and purchases. Catalog definitions are read from the EconomySettings
 * asset, and player state from Inventory.Current. When no inventory is loaded, most reads return
 * the given default, zero or false, and most writes are skipped. Purchases are routed by currency.
 * "RM" goes to the registered IPurchaseService. Other currencies with a normal price go to the
 * ICloudService. Time prices are granted locally through GrantItem. In PurchaseItem, a service
 * callback first updates the inventory, then runs the caller's callback, then raises the static
 * events.
 */
using EldeTo.Purchase;
using EldeTo.Cloud;
using RSG;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace EldeTo.Economy
{
	//Top level API //

	public static class EconomyService
	{
		// Events

		public static event PurchaseSucceeded PurchaseSucceeded;
		/// <summary>
		/// PurchaseItem raises this after errorCallback on each failing path. The item argument is
		/// null when the product isn't found in the catalog.
		/// </summary>
		public static event PurchaseFailed PurchaseFailed;
		public static event UnlockSucceeded UnlockSucceeded;
		public static event UnlockFailed UnlockFailed;
		public static event ItemRevoked ItemRevoked;

		// Used only to trigger events, app should not call this (circular call loop)
		public static void CallRevokeItem(string itemId)
		{
			// The catalog lookup is skipped when nobody is subscribed. An itemId that
			// FindCatalog's default catalog doesn't contain raises nothing.
			if (ItemRevoked != null)
			{
				CatalogItem catalog = GetCatalogItem(itemId);
				if (catalog != null)
				{
					ItemRevoked(catalog);
				}
			}
		}
		public static event ItemGranted ItemGranted;

		// Used only to trigger events, app should not call this (circular call loop)
		public static void CallItemGranted(string itemId)
		{
			// Follows the same rule as CallRevokeItem: with no subscribers or an unknown itemId,
			// no event is raised.
			if (ItemGranted != null)
			{
				CatalogItem catalog = GetCatalogItem(itemId);
				if (catalog != null)
				{
					ItemGranted(catalog);
				}
			}
		}

		// Economy

		public static bool CanMakePurchases
		{
			// Returns true whether or not any purchase or cloud service is registered.
			// PurchaseItem does its own service checks.
			get { return true; }
		}

		public static void Save()
		{
			// Calls the static Inventory.SaveState without checking Inventory.Current first.
			Inventory.SaveState();
		}

		public static bool HasInventory
		{
			get { return Inventory.Current != null; }
		}

		//Logic Catalog
		public static Catalog[] GetCatalogs()
		{
			// ToArray hands back a new array, so callers can't add or remove catalogs through it.
			// With no settings asset, an empty array is returned.
			return EconomySettings.Settings != null ? EconomySettings.Settings.catalogs.ToArray() : new Catalog[0];
		}

		/// <summary>
		/// With the default empty name, FindCatalog returns a catalog named "" if one exists,
		/// otherwise the first catalog.
		/// </summary>
		public static Catalog GetCatalog(string name = "")
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindCatalog(name) : null;
		}

		/// <summary>
		/// Returns the items from every group of the default catalog only, not from all catalogs.
		/// </summary>
		public static CatalogItem[] GetAllItems()
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.GetCatalogItems() : new CatalogItem[0];
		}

		public static void SetActiveCatalog(string name)
		{
		}

		public static CatalogGroup GetCatalogGroup(string name)
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindGroupWithName(name) : null;
		}

		/// <summary>
		/// Most methods in this class resolve items through here, so they only see the default
		/// catalog. The result is null when the settings asset is missing or the id isn't found.
		/// </summary>
		public static CatalogItem GetCatalogItem(string itemId)
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindItemWithItemId(itemId) : null;
		}

		public static Store GetStore(string storeId)
		{
			//Do not use this
			return null;
		}

		public static Store[] GetStores()
		{
			//Do not use this
			return null;
		}

		/// <summary>
		/// Returns true only when the item exists, lists this currency, the inventory has the
		/// currency and the balance covers the price. For example, a price of 50 with a balance of
		/// 50 gives true, and a balance of 49 gives false. A missing piece, including no inventory,
		/// gives false.
		/// </summary>
		public static bool CanBePurchaseWithCurrency(string itemId, string currency)
		{
			CatalogItem item = GetCatalogItem(itemId);

			if (item != null && item.CanBePurchasedWithCurrency(currency))
			{
				int price = item.GetPriceTag(currency);
				if (HasCurrency(currency))
				{
					int balance = GetCurrency(currency);

					return (balance >= price);
				}
			}

			return false;
		}

		//Logic Inventory Currency
		public static bool HasCurrency(string currency)
		{
			return Inventory.Current != null ? Inventory.Current.HasCurrency(currency) : false;
		}

		public static int GetCurrency(string currency)
		{
			return Inventory.Current != null ? Inventory.Current.GetCurrency(currency) : 0;
		}

		public static void SetCurrency(string currency, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetCurrency(currency, amount);
		}

		public static void AddCurrency(string currency, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.AddCurrency(currency, amount);
		}

		public static void SubCurrency(string currency, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.SubCurrency(currency, amount);
		}

		//Logic VirtualGood
		public static int MaxVirtualGood(string vgood)
		{
			// Without clamping, the range is reported as Int32.MaxValue. The lookup result is used
			// directly, so vgood must name a configured virtual good. MinVirtualGood below has the
			// same requirement.
			VirtualGood good = EconomySettings.Settings.GetVirtualGood(vgood);
			return (good.ClampValue ? good.MaxValue : Int32.MaxValue);
		}

		public static int MinVirtualGood(string vgood)
		{
			VirtualGood good = EconomySettings.Settings.GetVirtualGood(vgood);
			return (good.ClampValue ? good.MinValue : Int32.MinValue);
		}

		/// <summary>
		/// Virtual goods are read from the inventory's currency storage, keyed by the good's id.
		/// </summary>
		public static int GetVirtualGood(string vgood)
		{
			return Inventory.Current != null ? Inventory.Current.GetCurrency(vgood) : 0;
		}

		public static void SetVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood good = EconomySettings.Settings.GetVirtualGood(vgood);
				// Clamping happens only for a configured good with ClampValue set. For example,
				// with Min 0 and Max 10, an amount of 15 stores 10. Unknown goods store the raw
				// amount.
				amount = (good != null && good.ClampValue ? UnityEngine.Mathf.Clamp(amount, good.MinValue, good.MaxValue) : amount);
				Inventory.Current.SetCurrency(vgood, amount);
			}
		}

		public static void AddVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood good = EconomySettings.Settings.GetVirtualGood(vgood);
				if (good != null && good.ClampValue)
				{
					int balance = Inventory.Current.GetCurrency(vgood);
					// The delta is recomputed from the clamped total, so the value added can't
					// push the balance past the bounds. For example, balance 8, amount 5 and max
					// 10 give newValue 10 and an added amount of 2.
					int newValue = UnityEngine.Mathf.Clamp(balance + amount, good.MinValue, good.MaxValue);
					amount = newValue - balance;
				}
				Inventory.Current.AddCurrency(vgood, amount);
			}
		}

		public static void SubVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood good = EconomySettings.Settings.GetVirtualGood(vgood);
				if (good != null && good.ClampValue)
				{
					int balance = Inventory.Current.GetCurrency(vgood);
					// Subtraction works the same way: balance 3, amount 5 and min 0 give newValue
					// 0, so 3 is subtracted. If the balance already lies below the minimum, the
					// delta turns negative and moves the balance back up. For example, balance -2
					// with min 0 gives -2, which SubCurrency receives.
					int newValue = UnityEngine.Mathf.Clamp(balance - amount, good.MinValue, good.MaxValue);
					amount = balance - newValue;
				}
				Inventory.Current.SubCurrency(vgood, amount);
			}
		}

		//Logic Inventory Items
		public static int GetItem(string itemId)
		{
			return Inventory.Current != null ? Inventory.Current.GetItem(itemId) : 0;
		}

		/// <summary>
		/// IsItemOwned uses this for the local side of non-consumable and subscription ownership.
		/// </summary>
		public static bool HasItemToUse(string itemId)
		{
			return Inventory.Current != null ? Inventory.Current.HasItemToUse(itemId) : false;
		}

		public static bool IsItemOwned(string itemId)
		{
			// Null, empty and the literal "none" count as not owned. This check also ends the
			// parent recursion below when an item's Parent holds one of these values.
			if (!string.IsNullOrEmpty(itemId) && !string.Equals(itemId, "none"))
			{
				//We need to check hierarchy if our item is attached as a child of purchasable item we forward checks and always return true
				CatalogItem catalogItem = EconomyService.GetCatalogItem(itemId);
				if (catalogItem != null)
				{
					switch(catalogItem.PurchaseType)
					{
						case PurchaseType.Child: return IsItemOwned(catalogItem.Parent);//Pass control to parent items
						case PurchaseType.Free: return true;//Free content and plugs, always owned
						case PurchaseType.Consumable: return false;//Consumable content, always false. To check consumables use GetItem or HasItemToUse
						// A non-consumable or subscription counts as owned if the purchase service
						// reports it, the inventory has a usable copy, or its parent chain is
						// owned through this same method.
						case PurchaseType.NonConsumable: return (PurchaseService.IsItemOwned(itemId) || HasItemToUse(itemId) || IsItemOwned(catalogItem.Parent));
						case PurchaseType.Subscription: return (PurchaseService.IsItemOwned(itemId) || HasItemToUse(itemId) || IsItemOwned(catalogItem.Parent));
					}
				}
			}
			// Reached for invalid ids, ids not in the default catalog, and any purchase type the
			// switch doesn't list.
			return false;
		}

		//Logic Game Data
		public static int GetGameDataInt(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataInt(key, defaultValue) : defaultValue;
		}

		public static string GetGameDataString(string key, string defaultValue = "")
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataString(key, defaultValue) : defaultValue;
		}

		public static float GetGameDataSingle(string key, float defaultValue = 0f)
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataSingle(key, defaultValue) : defaultValue;
		}

		//Logic User Data
		public static void LoadUserData(Action<bool> resultCallback = null)
		{
			// Not used.
		}

		public static void SaveUserData(Action<bool> resultCallback = null)
		{
			// Not used.
		}

		//Basic local data
		public static void AddBit(string key, int index)
		{
			// Bit calls take effect only for a key HasUserData already reports and a non-negative
			// index. Other calls are ignored without an error. DelBit and InitBits follow the same
			// key rule.
			if (Inventory.Current != null && !String.IsNullOrEmpty(key) && EconomyService.HasUserData(key) && index >=0)
				Inventory.Current.AddBit(key, index);
		}

		public static void DelBit(string key, int index)
		{
			if (Inventory.Current != null && !String.IsNullOrEmpty(key) && EconomyService.HasUserData(key) && index >=0)
				Inventory.Current.DelBit(key, index);
		}

		public static void InitBits(string key, string value)
		{
			if (Inventory.Current != null && !String.IsNullOrEmpty(key) && EconomyService.HasUserData(key) && !String.IsNullOrEmpty(value))
				Inventory.Current.InitBits(key, value);
		}

		public static bool HasBit(string key, int index)
		{
			// Returns false in exactly the cases where AddBit and DelBit do nothing.
			return Inventory.Current != null && !String.IsNullOrEmpty(key) && EconomyService.HasUserData(key) && index >= 0 ? Inventory.Current.HasBit(key, index) : false;
		}

		/// <summary>
		/// Unlike the bit helpers, the SetUserData overloads don't check HasUserData first.
		/// </summary>
		public static void SetUserData(string key, int value)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetUserData(key, value);
		}

		public static void SetUserData(string key, float value)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetUserData(key, value);
		}

		public static void SetUserData(string key, string value)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetUserData(key, value);
		}

		public static void SaveUserData(string key, string value)
		{
			if (Inventory.Current != null)
			{
			}
		}

		public static bool HasUserData(string key)
		{
			return Inventory.Current != null ? Inventory.Current.HasUserData(key) : false;
		}

		public static int GetUserDataInt(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataInt(key, defaultValue) : defaultValue;
		}

		public static string GetUserDataString(string key, string defaultValue = "")
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataString(key, defaultValue) : defaultValue;
		}

		public static float GetUserDataSingle(string key, float defaultValue = 0f)
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataSingle(key, defaultValue) : defaultValue;
		}

		//Logic Game Statistics
		public static int GetStatistic(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetStatistic(key, defaultValue) : defaultValue;
		}

		public static void SetStatistic(string key, int value)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetStatistic(key, value);
		}

		public static void AddStatistic(string key, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.AddStatistic(key, amount);
		}

		public static void SubStatistic(string key, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.SubStatistic(key, amount);
		}

		//Methods used internaly
		static void BundleToInventory(List<BundleItem> items)
		{
			// Currency and virtual-good entries both add to the same inventory currency storage by
			// ItemId. Inventory.Current is used without a null check, so an inventory must be
			// loaded before this runs.
			if (items != null)
			{
				foreach(BundleItem item in items)
				{
					switch(item.Type)
					{
						case BundleItemType.Currency: Inventory.Current.AddCurrency(item.ItemId, item.Quantity); break;
						case BundleItemType.VirtualGood: Inventory.Current.AddCurrency(item.ItemId, item.Quantity); break;
						case BundleItemType.Item: break;
						case BundleItemType.Table: break;
					}
				}
			}
		}

		//Economy Methods
		public static void GrantItem(string itemId, string currency, TimeSpan time, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
		{
			// Both an "RM" grant and a missing inventory end in the InvalidCurrencyCode error in
			// the final else branch.
			if (currency != "RM" && Inventory.Current != null)
			{
				CatalogItem item = GetCatalogItem(itemId);
				if (item != null)
				{
					int price = item.GetPriceTag(currency);
					int balance = Inventory.Current.GetCurrency(currency);
					// A price equal to the balance is enough. For example, a price of 30 with a
					// balance of 30 succeeds and leaves 0.
					if (price <= balance)
					{
						//Withdraw instantly for grant items, with purchase itemcost doesn't work that way
						Inventory.Current.SubCurrency(currency, price);

						//Grant item to inventory
						Inventory.Current.GrantItem(itemId, time);

						// The result is built locally with one PurchasedItem of count 1 and empty
						// store fields. Unlike PurchaseItem, GrantItem raises no PurchaseSucceeded
						// event.
						if (resultCallback != null)
						{
							PurchaseResult result = new PurchaseResult();
							result.PurchaseData = new List<PurchasedItem>();
							result.PurchaseData.Add(new PurchasedItem()
							{
								Count = 1,
								ItemId = itemId,
								StoreId = String.Empty,
								PurchaseType = String.Empty
							});

							resultCallback(result);
						}
					}
					else
					{
						if (errorCallback != null)
						{
							errorCallback(new ServiceError()
							{
								ErrorCode = ServiceErrorCode.InsufficientFunds,
								ErrorMessage = "Not enough funds."
							});
						}
					}
				}
				else
				{
					if (errorCallback != null)
					{
						errorCallback(new ServiceError()
						{
							ErrorCode = ServiceErrorCode.ItemNotFound,
							ErrorMessage = "Item not found in catalog."
						});
					}
				}
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.InvalidCurrencyCode,
						ErrorMessage = "You can't grant item with real cash."
					});
				}
			}
		}

		/// <summary>
		/// Changes only the inventory. ItemRevoked is raised separately, through CallRevokeItem.
		/// </summary>
		public static void RevokeItem(string itemId)
		{
			if (Inventory.Current != null)
				Inventory.Current.RevokeItem(itemId);
		}

		//Low Level Debugging Methods
		public static void ResetItem(string itemId)
		{
			if (Inventory.Current != null)
				Inventory.Current.ResetItem(itemId);
		}

		public static bool PurchaseItemIsBusy(string itemId)
		{
			return PurchaseService.PurchaseItemIsBusy(itemId);
		}

		public static void PurchaseItem(string itemId, string currency, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
		{
			// "RM" goes to the platform purchase service. Every other currency goes to the
			// cloud-service branch below.
			if (currency == "RM")
			{
				if (BaseService<IPurchaseService>.Current != null)
				{
					// On success, the inventory records the purchase before the caller and
					// PurchaseSucceeded subscribers run, so they already see the local update.
					BaseService<IPurchaseService>.Current.PurchaseItem(itemId, 
					(purchaseResult)=>
					{
						//Update local storage
						if (Inventory.Current != null)
							Inventory.Current.FinishPurchaseItem(itemId, currency);

						// On both success and failure, the caller's callback runs before the event
						// subscribers.
						if (resultCallback != null)
							resultCallback(purchaseResult);
						
						if (PurchaseSucceeded != null)
							PurchaseSucceeded(EconomyService.GetCatalogItem(itemId), currency);
					},
					(purchaseError)=>
					{
						if (errorCallback != null)
							errorCallback(purchaseError);
						
						if (PurchaseFailed != null)
							PurchaseFailed(EconomyService.GetCatalogItem(itemId), currency, purchaseError);
					});
				}
				else
				{
					ServiceError purchaseError = new ServiceError()
					{
						ErrorCode = ServiceErrorCode.ServiceNotAvailable,
						ErrorMessage = "Purchase service not found!"
					};

					if (errorCallback != null)
						errorCallback(purchaseError);

					if (PurchaseFailed != null)
						PurchaseFailed(EconomyService.GetCatalogItem(itemId), currency, purchaseError);
				}
				// Without this return, a real-money request would fall through into the cloud path
				// as well.
				return;
			}

			// Time-priced items also need a registered cloud service, because the local grant
			// branch sits inside this check.
			if (BaseService<ICloudService>.Current != null)
			{
				// Uses EconomySettings.Settings without the null check that GetCatalogItem has, so
				// the settings asset must be loadable here.
				CatalogItem item = EconomySettings.Settings.FindItemWithItemId(itemId);
				if (item != null)
				{
					PriceTag priceInfo = item.GetPriceInfo(currency);
					// Only normal (amount) prices go to the cloud. Time prices are granted locally,
					// with priceInfo.Time read as seconds of access.
					if (priceInfo.PriceType == PriceType.Normal)
					{
						// Uses the same ordering as the real-money path: inventory first, then the
						// caller, then PurchaseSucceeded.
						BaseService<ICloudService>.Current.PurchaseItem(itemId, currency, 
						(purchaseResult)=>
						{
							//Update local storage
							if (Inventory.Current != null)
								Inventory.Current.FinishPurchaseItem(itemId, currency);

							if (resultCallback != null)
								resultCallback(purchaseResult);

							if (PurchaseSucceeded != null)
								PurchaseSucceeded(EconomyService.GetCatalogItem(itemId), currency);
						},
						(purchaseError)=>
						{
							if (errorCallback != null)
								errorCallback(purchaseError);

							if (PurchaseFailed != null)
								PurchaseFailed(EconomyService.GetCatalogItem(itemId), currency, purchaseError);
						});
					}
					else
					{
						// For example, a Time of 3600 becomes one hour. GrantItem reports through
						// the same callbacks but raises none of this class's events.
						GrantItem(itemId, currency, TimeSpan.FromSeconds(priceInfo.Time), resultCallback, errorCallback);
					}
				}
				else
				{
					ServiceError purchaseError = new ServiceError()
					{
						ErrorCode = ServiceErrorCode.UnknownApplication,
						ErrorMessage = "Product not found!"
					};

					if (errorCallback != null)
						errorCallback(purchaseError);

					// The item argument is null because the catalog lookup already failed.
					if (PurchaseFailed != null)
						PurchaseFailed(null, currency, purchaseError);
				}
			}
			else
			{
				ServiceError purchaseError = new ServiceError()
				{
					ErrorCode = ServiceErrorCode.ServiceNotAvailable,
					ErrorMessage = "Cloud service not found!"
				};

				if (errorCallback != null)
					errorCallback(purchaseError);

				if (PurchaseFailed != null)
					PurchaseFailed(EconomyService.GetCatalogItem(itemId), currency, purchaseError);
			}
		}

		public static void UnlockItem(string itemId, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
		{
			if (BaseService<ICloudService>.Current != null)
			{
				// On success, no inventory update happens here; only the caller's callback and
				// UnlockSucceeded run.
				BaseService<ICloudService>.Current.UnlockItem(itemId, (unlockResult)=>
				{
					if (resultCallback != null)
						resultCallback(unlockResult);

					if (UnlockSucceeded != null)
						UnlockSucceeded(EconomyService.GetCatalogItem(itemId));
				}, 
				(unlockError)=>
				{
					if (errorCallback != null)
						errorCallback(unlockError);

					if (UnlockFailed != null)
						UnlockFailed(EconomyService.GetCatalogItem(itemId), unlockError);
				});
			}
			else
			{
				ServiceError unlockError = new ServiceError()
				{
					ErrorCode = ServiceErrorCode.ServiceNotAvailable,
					ErrorMessage = "Cloud service not found!"
				};

				if (errorCallback != null)
					errorCallback(unlockError);

				if (PurchaseFailed != null)
					PurchaseFailed(EconomyService.GetCatalogItem(itemId), string.Empty, unlockError);
			}
		}

		public static void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// Each restored item raises PurchaseSucceeded with the currency string "R", which no
			// other path in this class uses. State is saved once after the loop rather than once
			// per item.
			PurchaseService.RestoreItems((result)=>
			{
				//Restore method must update local inventory to keep evereything up to date, restore method is not saving data
				if (Inventory.Current != null)
				{
					foreach(PurchasedItem data in result.PurchaseData)
					{
						Inventory.RestoreItem(data.ItemId, data.Count);

						if (PurchaseSucceeded != null)
							PurchaseSucceeded(EconomyService.GetCatalogItem(data.ItemId), "R");
					}

					//Force save method once
					Inventory.SaveState();

					if (resultCallback != null)
						resultCallback(result);
				}
			},
			(error)=>
			{
				if (errorCallback != null)
					errorCallback(error);
			});
		}

		public static void GetPurchasedItems(Action<CatalogItem> itemCallback)
		{
			PurchaseService.GetPurchasedItems(itemCallback);
		}

		public static void CheckRewardStates()
		{
			if (Inventory.Current != null)
				Inventory.Current.CheckRewardStates();
		}

		/// <summary>
		/// HasReward and HasRewarded return false while no inventory is loaded.
		/// </summary>
		public static bool HasReward(string InstallId)
		{
			return Inventory.Current != null ? Inventory.Current.HasReward(InstallId) : false;
		}

		public static bool HasRewarded(string InstallId)
		{
			return Inventory.Current != null ? Inventory.Current.HasRewarded(InstallId) : false;
		}   
	}

}
