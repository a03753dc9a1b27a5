/*
 * End-of-game modal that shows the game name and, for each of two players, their name, card
 * result, win state and total as ready-made strings. ShowDialog creates the dialog through
 * UIElementList, stores the strings and callback, then shows it; Initialize copies the strings
 * into the labels and plays a fanfare.
 */
using System.Collections.Generic;
using CyveTix.Game;
using CyveTix.Game.Data;
using CyveTix.Game.View;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace CardGameSystem
{
	public class WinnerDialog : UIModalDialog
	{
		public TextMeshProUGUI  gameName;
		public TextMeshProUGUI  player1Name;
		public TextMeshProUGUI  player2Name;
		public TextMeshProUGUI  player1Cards;
		public TextMeshProUGUI  player2Cards;
		public TextMeshProUGUI  player1Win;
		public TextMeshProUGUI  player2Win;
		public TextMeshProUGUI  player1Total;
		public TextMeshProUGUI  player2Total;
		public Image            medal1Image;
		public Image            medal2Image;
		public Image            medal3Image;
		public ParticleSystem	winEffect;

		// Local data
		public List<Sprite>		medalList = new List<Sprite>();
	
		private string gamename;
		private string p1name;
		private string p1result;
		private string p1state;
		private string p1wins;
		private string p2name;
		private string p2result;
		private string p2state;
		private string p2wins;

		public static void ShowDialog(string gamename, 
		                              string p1name, string p1result, string p1state, string p1wins, 
		                              string p2name, string p2result, string p2state, string p2wins,
			UnityAction<int> callback = null)
		{
			WinnerDialog dlg = UIElementList.CreateElement<WinnerDialog>();
			// If no dialog can be created, nothing is shown and the callback is never called.
			if (dlg != null)
			{
				// All values are stored before Show so they are in place when Initialize copies
				// them into the labels.
				dlg.gamename = gamename;
				dlg.p1name = p1name;
				dlg.p1result = p1result;
				dlg.p1state = p1state;
				dlg.p1wins = p1wins;
				dlg.p2name = p2name;
				dlg.p2result = p2result;
				dlg.p2state = p2state;
				dlg.p2wins = p2wins;
				dlg.callbackResponse = callback;
				dlg.Show();
			}
		}
		
		protected override void HideDialog()
		{
			// Hiding only clears the animator's Visible flag.
			animator.SetBool("Visible", false);
		}
		
		public void Close()
		{
			// Closing answers the callback with -1.
			SendResponse(-1);
		}

		protected override void Initialize()
		{
			SoundPlayer.PlaySound("fanfar", 1f);
			GameMode mode = GameStateManager.Instance.Mode;

			gameName.text = gamename;
			player1Name.text = p1name;
			player1Cards.text = p1result;
			player1Win.text = p1state;
			player1Total.text = p1wins;
			
			player2Name.text = p2name;
			player2Cards.text = p2result;
			player2Win.text = p2state;
			player2Total.text = p2wins;
		}
	}
}
