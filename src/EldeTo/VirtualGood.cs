// A virtual good of the economy settings: kept as a balance beside the currencies, optionally clamped (written from its callers).
using UnityEngine;

namespace EldeTo
{
	[System.Serializable]
	public class VirtualGood
	{
		public string Id;
		public int InitialCount;
		public bool ClampValue;
		public int MinValue;
		public int MaxValue;
	}
}
