// A currency of the economy settings ("RM", "VC", "CO"): names, symbol, icon and starting balance (written from its callers).
using UnityEngine;

namespace EldeTo
{
	[System.Serializable]
	public class VirtualCurrency
	{
		public string Id;
		public string Name;
		public string Plural;
		public string Symbol;
		public Sprite Sprite;
		public int InitialCount;
	}
}
