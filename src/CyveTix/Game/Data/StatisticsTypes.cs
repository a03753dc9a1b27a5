// Statistics types of the game catalogue: the timeframe slots of a StatisticsValue and the serializable key/value pair (written from their callers).
using System;
using System.Collections.Generic;

namespace CyveTix.Game.Data
{
	/// <summary>
	/// Index into StatisticsValue.Values: lifetime, session (last), best, worst and the default value.
	/// </summary>
	public enum StatTimeframe
	{
		ThisLifetime = 0,
		ThisSession = 1,
		ThisSessionBest = 2,
		ThisSessionWorst = 3,
		DefaultValue = 4
	}

	/// <summary>
	/// A named string value, as the catalogue and the statistics values keep their keys.
	/// </summary>
	[Serializable]
	public class KeyValuePair
	{
		public string Key = string.Empty;
		public string Value = string.Empty;

		/// <summary>
		/// The first pair of the list with the key, or null.
		/// </summary>
		public static KeyValuePair Find(List<KeyValuePair> keys, string key)
		{
			foreach (var pair in keys)
			{
				if (pair.Key == key)
				{
					return pair;
				}
			}

			return null;
		}
	}
}
