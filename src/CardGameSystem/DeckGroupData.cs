/*
 * Asset holding an inspector-edited array of deck names, created from the asset menu.
 */
using UnityEngine;

namespace CardGameSystem
{
	[System.Serializable]
	[CreateAssetMenu(menuName = "Card Game Engine/Create Deck Group Data", fileName = "DeckGroupData_")]
	public class DeckGroupData : ScriptableObject 
	{
		[SerializeField]
		public string[] DeckNames;
	}
}
