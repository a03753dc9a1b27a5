// One playable mode of a game in the catalogue: its id, keys (scene, rules, challenge...) and statistics values (written from its callers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CyveTix.Game.Data
{
	/// <summary>
	/// A mode's statistics values are made from its game's templates; they are kept in PlayerPrefs
	/// under "Statistics." plus the mode id.
	/// </summary>
	[Serializable]
	public class GameMode : IStatisticsValueFinder
	{
		public string Id = string.Empty;
		public string Name = string.Empty;
		public bool Enabled = true;
		public StatisticsViewSettings StatView;
		public List<KeyValuePair> Keys = new List<KeyValuePair>();

		[NonSerialized] public GameData Game;
		[NonSerialized] public List<StatisticsValue> Statistics = new List<StatisticsValue>();

		public bool HasKey(string key)
		{
			return KeyValuePair.Find(Keys, key) != null;
		}

		/// <summary>
		/// The value of the key, or an empty string when the mode does not have it.
		/// </summary>
		public string this[string key]
		{
			get
			{
				var pair = KeyValuePair.Find(Keys, key);
				return pair != null ? pair.Value : string.Empty;
			}
		}

		/// <summary>
		/// The key's value as an integer; 0 when it is missing or not a number.
		/// </summary>
		public int ToInt(string key)
		{
			int value;
			return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public StatisticsValue GetStatisticsValueData(string id)
		{
			foreach (var value in Statistics)
			{
				if (value.Id == id)
				{
					return value;
				}
			}

			return null;
		}

		public StatisticsValue Find(string id)
		{
			var value = GetStatisticsValueData(id);
			if (value == null && Game != null)
			{
				value = Game.Find(id);
			}

			return value;
		}

		public IStatisticsValueFinder GetOwner()
		{
			return Game;
		}

		string PrefsKey
		{
			get { return "Statistics." + Id; }
		}

		internal bool HasSavedStatistics
		{
			get { return PlayerPrefs.HasKey(PrefsKey); }
		}

		/// <summary>
		/// Stored as "id=lifetime,last,best,worst;" for each value.
		/// </summary>
		internal void SaveStatistics()
		{
			var text = new StringBuilder();
			foreach (var value in Statistics)
			{
				text.Append(value.Id).Append('=');
				for (int i = 0; i < 4; i++)
				{
					if (i > 0)
					{
						text.Append(',');
					}
					text.Append(value.Values[i].ToString("R", CultureInfo.InvariantCulture));
				}
				text.Append(';');
			}

			PlayerPrefs.SetString(PrefsKey, text.ToString());
		}

		internal void LoadStatistics()
		{
			foreach (var entry in PlayerPrefs.GetString(PrefsKey, string.Empty).Split(';'))
			{
				var parts = entry.Split('=');
				if (parts.Length != 2)
				{
					continue;
				}

				var value = GetStatisticsValueData(parts[0]);
				var numbers = parts[1].Split(',');
				for (int i = 0; value != null && i < numbers.Length && i < 4; i++)
				{
					double.TryParse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value.Values[i]);
				}
			}
		}
	}
}
