/*
 * Serializable record for one configured game data entry and its string value.
 */
using UnityEngine;
using System;

namespace EldeTo
{
	[System.Serializable]
	public class GameDataValue
	{
		public string Id;
		public int LocalId;
		public GameDataType Type;
		public DataStored Stored;
		public string Value;
	}
}
