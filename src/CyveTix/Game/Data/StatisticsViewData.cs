/*
 * One serialized row of a statistics view: a display name, a statistic id and a StatValue.
 */
using System;
using UnityEngine;

namespace CyveTix.Game.Data
{
	[Serializable]
	public class StatisticsViewData
	{
		[SerializeField] public string Name;
		[SerializeField] public string ValueId;
		[SerializeField] public StatValue StatValue;
	}
}
