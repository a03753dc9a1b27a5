// The base of every game's statistics reporter: reports the current mode's statistics values and tells of the ones that changed (written from its subclasses and callers).
using System;
using System.Collections.Generic;
using UnityEngine;
using CardGameSystem;

namespace CyveTix.Game.Data
{
	public abstract class GameStatisticsReporter : MonoBehaviour
	{
		/// <summary>
		/// A mode this reporter reports; an empty id stands for the current game's mode
		/// (GameStateManager.GameId).
		/// </summary>
		[Serializable]
		public class ReporterItem
		{
			public string ModeId = string.Empty;
		}

		/// <summary>
		/// Set by each reporter when it wakes.
		/// </summary>
		public static GameStatisticsReporter Current;

		public List<ReporterItem> reporterItems = new List<ReporterItem>() { new ReporterItem() };

		/// <summary>
		/// Hands each statistics value of the reported modes to ReportStatistics; a value that
		/// changed goes to ValueChanged, then its totals over the game and over all games (those
		/// with another id). The game's statistics are saved afterwards.
		/// </summary>
		public static void Report()
		{
			if (Current == null)
			{
				return;
			}

			foreach (var item in Current.reporterItems)
			{
				var id = string.IsNullOrEmpty(item.ModeId) ? GameStateManager.Instance.GameId : item.ModeId;
				var mode = GameSystem.GetModeWithId(id);
				if (mode != null)
				{
					Current.ReportMode(mode);
				}
			}
		}

		void ReportMode(GameMode mode)
		{
			foreach (var value in mode.Statistics)
			{
				var before = (double[])value.Values.Clone();
				ReportStatistics(value);

				bool changed = false;
				for (int i = 0; i < before.Length; i++)
				{
					changed |= before[i] != value.Values[i];
				}

				if (changed)
				{
					ValueChanged(value);
					for (var total = value.Parent; total != null; total = total.Parent)
					{
						if (total.Id != value.Id)
						{
							ValueChanged(total);
						}
					}
				}
			}

			mode.Game.SaveStatistics();
		}

		protected virtual void ReportStatistics(StatisticsValue data)
		{
		}

		protected virtual void ValueChanged(StatisticsValue data)
		{
		}
	}
}
