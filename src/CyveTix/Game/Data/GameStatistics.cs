// The statistics definitions of the game catalogue: how each statistic id is sorted, calculated and shown (written from StatisticsValue, its caller).
using System;

namespace CyveTix.Game.Data
{
	/// <summary>
	/// The definition of one statistic id, shared by every mode that tracks it.
	/// </summary>
	[Serializable]
	public class StatisticsData
	{
		public string Id = string.Empty;
		public ValueSort Sort = ValueSort.AlwaysReplace;
		public ValueCalculation CalculationType = ValueCalculation.None;
		public ValueType ValueType = ValueType.Integer;
		public string Format = string.Empty;
		/// <summary>
		/// The two statistic ids a calculated value is made of.
		/// </summary>
		public string ElementA = string.Empty;
		public string ElementB = string.Empty;
		public double DefaultValue;
	}

	public static class GameStatistics
	{
		/// <summary>
		/// The definition with this id from the catalogue, or null when there is none.
		/// </summary>
		public static StatisticsData GetStatisticsData(string id)
		{
			var system = GameSystem.System;
			if (system != null)
			{
				foreach (var data in system.Statistics)
				{
					if (data.Id == id)
					{
						return data;
					}
				}
			}

			return null;
		}
	}
}
