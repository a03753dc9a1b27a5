/*
 * Holds the serializable settings for one ad placement: ids, type, position, interval timing and
 * size. Only Id, UnitId, Enabled, Type and Position appear in its ToString text.
 */
using System;
using GoogleMobileAds.Api;

namespace AdMediator
{
	[Serializable]
	public class AdContent
	{
		public string Id = string.Empty;
		public string UnitId = string.Empty;
		public string TestUnitId = string.Empty;
		public bool Enabled;
		/// <summary>
		/// New instances default to Banner; the other enum fields start at value zero.
		/// </summary>
		public AdType Type = AdType.Banner;
		public AdPosition Position;
		public AdIntervalType IntervalType;
		public int Interval;
		public bool ViewOnIntervalStart;
		public ViewType ViewType;
		public int AdSizeWidth;
		public int AdSizeHeight;
		public bool AutoLoadNextAd;
		public bool InitiallyHidden;

		public AdContent()
		{
			
		}

		public override string ToString()
		{
			return "AdContent Id: " + Id + " UnitId: " + UnitId + " Enabled: " + Enabled + " Type: " + Type.ToString() + " Position: " + Position.ToString();
		}
	}
}
