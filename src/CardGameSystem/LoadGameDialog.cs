/*
 * Dialog that lists the saves of the current game and lets the player load or delete one. Show
 * stores the id and callback and opens the dialog. Initialize calls GetSlots and then CreateSlots,
 * which adds one row per matching save to ContentView and to the slots list. The scroll rect's
 * SelectedItem is used as an index into that list by LoadGame and DeleteGame. Loading sends
 * response 1 when it loads in place; a save from another mode instead offers to switch to that
 * mode's scene.
 */
namespace CardGameSystem
{
	using CyveTix.Game.Data;
	using CyveTix.Game.IO;
	using CyveTix.Game.UI;
	using System;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	public class LoadGameDialog : UIModalDialog
	{
		public string gameId;
		public LoadGameSlot slotPrefab;
		public Transform ContentView;
		public SnapScrollRect ScrollRect;

		public static void Show(string id, UnityAction<int> callback)
		{
			LoadGameDialog dialog = UIElementList.CreateElement<LoadGameDialog>();
			if (dialog != null)
			{
				dialog.callbackResponse = callback;
				dialog.gameId = id;
				dialog.Show();
			}
		}

		protected override void Initialize()
		{
			this.GetSlots();
			this.CreateSlots();
		}

		protected override void HideDialog()
		{
			base.animator.SetBool("Visible", false);
		}

		public void Close()
		{
			base.SendResponse(-1);
		}

		#region Save/Load

		/// <summary>
		/// Indexed directly by ScrollRect.SelectedItem, so its order must match the rows under
		/// ContentView.
		/// </summary>
		private List<LoadGameSlot> slots = new List<LoadGameSlot>();
		
		public void GetSlots()
		{
			GameStateManager.Instance.GetSaveGames(null);
		}

		/// <summary>
		/// Destroys the row objects but leaves their entries in slots.
		/// </summary>
		private void DeleteSlots()
		{
			foreach (var item in this.slots)
			{
				Destroy(item.gameObject);
			}
		}

		private void CreateSlots()
		{
			// Scans the fixed range of save indices 0 to 63. Empty indices, saves whose GameId
			// differs from GameStateManager's current GameId, and saves whose mode id does not
			// resolve get no row.
			for (int i = 0; i < 64; i++)
			{
				SaveGameInfo info = GameStateManager.Instance.GetSlotInfo(i);
				if (info != null && info.GameId == GameStateManager.Instance.GameId)
				{
					GameMode mode = GameSystem.GetModeWithId(info.GameId);
					if (mode != null)
					{
						var slot = Instantiate(this.slotPrefab);
						// The label joins game and mode names with " - ", and the save date is
						// shown as day-month-year.
						slot.Setup($"{mode.Game.Name} - {mode.Name}", info.DateTime.ToString("dd-MM-yyyy"), info.Slot);
						slot.transform.SetParent(this.ContentView, false);
						this.slots.Add(slot);
					}
				}
			}
		}

		public void LoadGame()
		{
			// A negative or too large selection does nothing.
			if (this.ScrollRect.SelectedItem >= 0 && this.ScrollRect.SelectedItem < this.slots.Count)
			{
				var slot = this.slots[this.ScrollRect.SelectedItem];

				// The info is read again by the row's slot index; after DeleteGame the row stays
				// in the list, so this can be null and leads to the empty-slot error below.
				SaveGameInfo info = GameStateManager.Instance.GetSlotInfo(slot.SlotIndex);

				if (info != null)
				{
					// Without a CardGameSetup, the save is loaded directly.
					if (CardGameSetup.Setup != null)
					{
						// The save belongs to another mode, so it is not loaded here. Confirming
						// loads the scene of the save's mode.
						if (CardGameSetup.Setup.GameModeId != info.GameId)
						{
							// Choice 0 is the change-game button. Cancel, or a mode with no Scene
							// entry, does nothing, and no response is sent, so the dialog stays
							// open.
							ChooseBox.Show(new string[] { I2.Loc.ScriptLocalization.CHANGE_GAME, I2.Loc.ScriptLocalization.CANCEL }, index => {
								if (index == 0)
								{
									GameMode mode = GameSystem.GetModeWithId(info.GameId);
									
									if (mode != null && mode.HasKey("Scene"))
									{
										UIScene.LoadScene(mode["Scene"]);
									}
								}
							});
						}
						else
						{
							GameStateManager.Instance.LoadGame(info.Slot);
							this.SendResponse(1);
						}
					}
					else
					{
						GameStateManager.Instance.LoadGame(info.Slot);
						this.SendResponse(1);
					}

					return;
				}
				else
				{
					ChooseMessageBox.Show(I2.Loc.ScriptLocalization.LOADING_ERROR, I2.Loc.ScriptLocalization.Errors.CANT_LOAD_EMPTY_SLOT, new string[] { I2.Loc.ScriptLocalization.OK }, null);
				}
			}
		}

		public void DeleteGame()
		{
			int index = this.ScrollRect.SelectedItem;
			// A bad selection gives null, so nothing is deleted, but the button sound below still
			// plays.
			var slot = index >= 0 && index < this.slots.Count ? this.slots[index] : null;

			if (slot != null && !slot.IsEmpty)
			{
				GameStateManager.Instance.DeleteGame(slot.SlotIndex);
				// The row is kept and turned into an empty row with today's date, so the indices
				// of the other rows do not shift.
				slot.SetupEmpty(string.Empty, DateTime.Now.ToString("dd-MM-yyyy"), slot.SlotIndex);
			}

			if (this.menuButtonSound != null)
			{
				SoundPlayer.PlaySound(this.menuButtonSound, 1f);
			}
		}

		#endregion
	}
}
