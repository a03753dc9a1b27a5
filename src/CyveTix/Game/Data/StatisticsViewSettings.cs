/*
 * A ScriptableObject asset, created from the Game System editor menu, that holds the ordered rows
 * of one statistics view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.Data
{
	[CreateAssetMenu(fileName = "StatView_", menuName = "Game System/Create Stat View")]
	[System.Serializable]
	public class StatisticsViewSettings : ScriptableObject
	{
		[SerializeField] public List<StatisticsViewData> stats = new List<StatisticsViewData>();
	}
}
