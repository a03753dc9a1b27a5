// The game catalogue: every game and mode with their keys, the statistics definitions, and the totals over all games; read from Resources "GameSettings/GameSystem" (written from its callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Game.Data
{
	/// <summary>
	/// The catalogue asset. Its "System_" statistics are totals of the games' values of the same
	/// name with "Mode_" in front, so "System_TotalTime" sums every "Mode_TotalTime".
	/// </summary>
	public class GameSystemData : ScriptableObject, IStatisticsValueFinder
	{
		public List<StatisticsData> Statistics = new List<StatisticsData>();
		public List<GameData> Games = new List<GameData>();

		[NonSerialized] List<StatisticsValue> totals = new List<StatisticsValue>();

		internal void Setup()
		{
			foreach (var game in Games)
			{
				game.Setup(this);
			}

			totals.Clear();
			foreach (var data in Statistics)
			{
				if (data.Id.StartsWith("System_"))
				{
					var total = new StatisticsValue() { Id = data.Id, Owner = this };
					var modeId = "Mode_" + data.Id.Substring("System_".Length);
					foreach (var game in Games)
					{
						var value = game.GetStatisticsValueData(modeId);
						if (value != null)
						{
							value.Parent = total;
							total.Childs.Add(value);
						}
					}
					totals.Add(total);
				}
			}
		}

		public StatisticsData GetStatisticsData(string id)
		{
			foreach (var data in Statistics)
			{
				if (data.Id == id)
				{
					return data;
				}
			}

			return null;
		}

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
			return GetStatisticsValueData(id);
		}

		public IStatisticsValueFinder GetOwner()
		{
			return null;
		}
	}

	public static class GameSystem
	{
		const string SettingsPath = "GameSettings/GameSystem";

		static GameSystemData system;

		/// <summary>
		/// The loaded catalogue; set up again whenever Resources gives a new asset.
		/// </summary>
		public static GameSystemData System
		{
			get
			{
				var asset = Resources.Load<GameSystemData>(SettingsPath);
				if (asset != system)
				{
					system = asset;
					if (system != null)
					{
						system.Setup();
					}
				}

				return system;
			}
		}

		public static List<GameData> GetGamesWithType(string type)
		{
			var games = new List<GameData>();
			if (System != null)
			{
				foreach (var game in System.Games)
				{
					if (game.Type == type)
					{
						games.Add(game);
					}
				}
			}

			return games;
		}

		public static GameData GetGameWithName(string name)
		{
			if (System != null)
			{
				foreach (var game in System.Games)
				{
					if (game.Name == name)
					{
						return game;
					}
				}
			}

			return null;
		}

		public static GameMode GetModeWithId(string id)
		{
			var modes = FindModes(mode => mode.Id == id);
			return modes.Count > 0 ? modes[0] : null;
		}

		public static bool HasModeWithId(string id)
		{
			return GetModeWithId(id) != null;
		}

		/// <summary>
		/// Every mode of every game that the predicate accepts, in catalogue order.
		/// </summary>
		public static List<GameMode> FindModes(Predicate<GameMode> predicate)
		{
			var modes = new List<GameMode>();
			if (System != null)
			{
				foreach (var game in System.Games)
				{
					foreach (var mode in game.Modes)
					{
						if (predicate(mode))
						{
							modes.Add(mode);
						}
					}
				}
			}

			return modes;
		}

		public static StatisticsValue GetStatisticsValueData(string id)
		{
			return System != null ? System.GetStatisticsValueData(id) : null;
		}
	}
}
