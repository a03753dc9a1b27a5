/*
 * A ScriptableObject asset listing card sets, each one a suit with a rank range that defaults to 1
 * through 13.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
	[System.Serializable]
	public class CardSet
	{
		public Suit Suit;
		public int RankBegan = 1;
		public int RankEnded = 13;
	}

	[System.Serializable]
	public class DeckSetup : ScriptableObject
	{

		[SerializeField]
		public List<CardSet> cardSets = new List<CardSet>() ;
	}

}
