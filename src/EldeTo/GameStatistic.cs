/*
 * Serializable definition of one statistic, pairing a LocalId and DataId with an icon and value.
 */
using UnityEngine;
using System;

namespace EldeTo
{
	[System.Serializable]
	public class GameStatistic
	{
		public string Id;
		public string Name;
		public int LocalId;
		public string DataId;
		public Sprite Sprite;
		public int Value;
		public DataStored Stored;
		public bool SwapValue;
	}
}
