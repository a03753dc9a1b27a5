// One game of the catalogue: its name, type, keys, modes, statistics templates and totals over its modes (written from its callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Game.Data
{
	[Serializable]
	public class GameData : IStatisticsValueFinder
	{
		public string Name = string.Empty;
		/// <summary>
		/// The group the menus ask for, such as "Solitaire".
		/// </summary>
		public string Type = string.Empty;
		public StatisticsViewSettings StatView;
		public List<KeyValuePair> Keys = new List<KeyValuePair>();
		public List<GameMode> Modes = new List<GameMode>();
		/// <summary>
		/// The statistics every mode tracks: an id and the names of the mode keys it carries (such
		/// as "LeaderboardId" or "Reward"), whose values come from each mode.
		/// </summary>
		public List<StatisticsValue> Statistics = new List<StatisticsValue>();

		[NonSerialized] GameSystemData system;
		[NonSerialized] List<StatisticsValue> totals = new List<StatisticsValue>();

		public bool HasKey(string key)
		{
			return KeyValuePair.Find(Keys, key) != null;
		}

		public string this[string key]
		{
			get
			{
				var pair = KeyValuePair.Find(Keys, key);
				return pair != null ? pair.Value : string.Empty;
			}
		}

		public GameMode GetModeWithIndex(int index)
		{
			return index >= 0 && index < Modes.Count ? Modes[index] : null;
		}

		public string[] GetModeNames()
		{
			var names = new string[Modes.Count];
			for (int i = 0; i < Modes.Count; i++)
			{
				names[i] = Modes[i].Name;
			}

			return names;
		}

		/// <summary>
		/// The game's total of a statistic: the sum of its modes' values with that id.
		/// </summary>
		public StatisticsValue GetStatisticsValueData(string id)
		{
			foreach (var value in totals)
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
			if (value == null && system != null)
			{
				value = system.Find(id);
			}

			return value;
		}

		public IStatisticsValueFinder GetOwner()
		{
			return system;
		}

		/// <summary>
		/// True when any of the game's modes has saved statistics.
		/// </summary>
		public bool HasStatistics()
		{
			foreach (var mode in Modes)
			{
				if (mode.HasSavedStatistics)
				{
					return true;
				}
			}

			return false;
		}

		public void SaveStatistics()
		{
			foreach (var mode in Modes)
			{
				mode.SaveStatistics();
			}

			PlayerPrefs.Save();
		}

		/// <summary>
		/// Gives every mode its statistics values from the templates, read back from PlayerPrefs,
		/// and makes the game's totals over them.
		/// </summary>
		internal void Setup(GameSystemData owner)
		{
			system = owner;
			totals.Clear();

			foreach (var mode in Modes)
			{
				mode.Game = this;
				mode.Statistics.Clear();

				foreach (var template in Statistics)
				{
					var value = StatisticsValue.Duplicate(template);
					value.Keys.RemoveAll(pair => !mode.HasKey(pair.Key));
					foreach (var pair in value.Keys)
					{
						pair.Value = mode[pair.Key];
					}

					var data = owner.GetStatisticsData(value.Id);
					value.Values[(int)StatTimeframe.DefaultValue] = data != null ? data.DefaultValue : 0;
					value.Reset();
					value.Owner = mode;
					mode.Statistics.Add(value);
				}

				mode.LoadStatistics();
			}

			foreach (var template in Statistics)
			{
				var total = new StatisticsValue() { Id = template.Id, Owner = this };
				foreach (var mode in Modes)
				{
					var value = mode.GetStatisticsValueData(template.Id);
					value.Parent = total;
					total.Childs.Add(value);
				}
				totals.Add(total);
			}
		}
	}
}
