// The economy settings for one store: which store, its key (Google Play public key) and whether receipts go to validation (written from its callers).
using UnityEngine;

namespace EldeTo
{
	[System.Serializable]
	public class StoreSetup
	{
		public DravodoreStore Store;
		public string StoreId;
		public bool ValidateReceipt;
	}

	/// <summary>
	/// A store as EconomyService.GetStore/GetStores name it; those are not used and answer null.
	/// </summary>
	public class Store
	{
	}
}
