/*
 * Builds and runs a modal save-game dialog that lists save slots and writes the current game into
 * the slot picked in a snap scroll view. Opening the dialog runs Initialize, which refreshes the
 * save list from GameStateManager and then creates one SaveGameSlot per occupied slot index,
 * followed by a single empty slot. SaveGame reads the scroll view's selected item, asks before
 * overwriting an occupied slot, saves through GameStateManager, refreshes the slot's text and
 * thumbnail, and closes with response 0. The IsSaved flag is shared between SaveGame and its
 * overwrite-prompt callback so that a second save in the same dialog is refused.
 */
using CardGameDef;
using CyveTix.Game.Data;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CardGameSystem
{
    public class SaveGameDialog : CyveTix.Game.UI.UIModalDialog
    {
        public string gameId;

        public SaveGameSlot slotPrefab;
        public Transform ContentView;
        public SnapScrollRect ScrollRect;

        /// <summary>
        /// Set at the start of the first SaveGame call; only choosing cancel in the overwrite
        /// prompt clears it again.
        /// </summary>
        private bool IsSaved;

        /// <summary>
        /// Slot views in display order, so an index from ScrollRect.SelectedItem maps directly to
        /// an entry here.
        /// </summary>
        List<SaveGameSlot> slots = new List<SaveGameSlot>();
        
        /// <summary>
        /// Creates the dialog, stores the callback that SendResponse reports to, and records the
        /// game id before showing it.
        /// </summary>
        public static void Show(string id, UnityAction<int> callback)
        {
            var dialog = CyveTix.Game.UI.UIElementList.CreateElement<SaveGameDialog>();
            if(dialog != null)
            {
                dialog.callbackResponse = callback;
                dialog.gameId = id;
                dialog.Show();
            }
        }

        /// <summary>
        /// GetSlots runs before CreateSlots so that GetSlotInfo sees the refreshed save list.
        /// </summary>
        protected override void Initialize()
        {
            GetSlots();
            CreateSlots();
        }
        
        protected override void HideDialog ()
        {
        	this.animator.SetBool("Visible", false);
        }
                    
        /// <summary>
        /// Response 0 goes to the callback passed to Show, both when the user closes the dialog and
        /// after a successful save.
        /// </summary>
        public void Close ()
        {
            SendResponse(0);
        }

        public void GetSlots()
        {
            GameStateManager.Instance.GetSaveGames(null);
        }
        
        private void DeleteSlots()
        {
            foreach (var slot in slots)
            {
                Destroy(slot.gameObject);
            }
        }
        
        /// <summary>
        /// Scans slot indexes 0 to 63 in order and adds a view for each one that has save info,
        /// labelled with the game name, the mode name and the save date as day-month-year.
        /// </summary>
        private void AddUsedSlots()
        {
            for (int i = 0; i < 64; ++i)
            {
                var gameinfo = GameStateManager.Instance.GetSlotInfo(i);
                if (gameinfo != null)
                {
                    var gameMode = GameSystem.GetModeWithId(gameinfo.GameId);
                    var slot = Instantiate(slotPrefab);
                    slot.Setup(gameMode.Game.Name + " - " + gameMode.Name, gameinfo.DateTime.ToString("dd-MM-yyyy"), gameinfo.Slot);
                    slots.Add(slot);
                }
            }
        }
        
        /// <summary>
        /// Adds at most one empty slot: the break stops at the lowest free index, so if slots 0, 1
        /// and 3 are used the new slot gets index 2. It is labelled with the current setup's game
        /// and today's date; if all 64 indexes are used, no empty slot is added.
        /// </summary>
        private void AddEmptySlot()
        {
            for (int i = 0; i < 64; ++i)
            {
                var gameinfo = GameStateManager.Instance.GetSlotInfo(i);
                if (gameinfo == null)
                {
                    var slot = Instantiate(slotPrefab);
                    var gameMode = GameSystem.GetModeWithId(CardGameSetup.Setup.GameModeId);
                    slot.SetupEmpty(gameMode.Game.Name, DateTime.Now.ToString("dd-MM-yyyy"), i);
                    slots.Add(slot);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Used slots come first and the one empty slot last. Passing false to SetParent keeps each
        /// prefab's local layout values instead of its world position.
        /// </summary>
        private void CreateSlots()
        {
            slots.Clear();
            AddUsedSlots();
            AddEmptySlot();
            for (int i = 0; i < slots.Count; ++i)
            {
                slots[i].transform.SetParent(ContentView, false);
            }
        }

        /// <summary>
        /// Requires a valid selected index and non-null save info from CreateSaveGameInfo; when
        /// either is missing, nothing is saved or closed.
        /// </summary>
        public void SaveGame()
        {
            if (!IsSaved)
            {
                IsSaved = true;
                int index = ScrollRect.SelectedItem;
                var slot = (index >= 0 && index < slots.Count) ? slots[index] : null;
                if (slot != null)
                {
                    SaveGameInfo sgi = GameStateManager.Instance.CreateSaveGameInfo(slot.SlotIndex);
                    if (sgi != null)
                    {
                        if (!slot.IsEmpty)
                        {
                            // An occupied slot is only written after the user picks option 0
                            // (overwrite) in the choice box.
                            ChooseBox.Show(new string[] { ScriptLocalization.OVERRITE, ScriptLocalization.CANCEL },
                                (int selection) =>
                            {
                                if (selection == 0)
                                {
                                    GameMode gameMode = GameSystem.GetModeWithId(sgi.GameId);
                                    sgi = GameStateManager.Instance.SaveGame(slot.SlotIndex);
                                    // The slot text and thumbnail are refreshed before Close, so
                                    // the list shows the new save for as long as the dialog stays
                                    // visible.
                                    slot.Setup(gameMode.Game.Name + " - " + gameMode.Name, DateTime.Now.ToString("dd-MM-yyyy"), sgi.Slot);
                                    if (GameCamera.Instance != null)
                                    {
                                        // The thumbnail is shown in the slot and stored under the
                                        // slot index only when a GameCamera instance exists;
                                        // otherwise the slot keeps its current image.
                                        slot.SetImage(GameCamera.Instance.ThumbnailSprite);
                                        GameCamera.SaveThumbnail(slot.SlotIndex);
                                    }
                                    Close();
                                }
                                else
                                {
                                    IsSaved = false;
                                }
                            });
                        }
                        else
                        {
                            // For an empty slot, the save runs at once if the mode id in the new
                            // save info resolves to a game mode.
                            GameMode gameMode = GameSystem.GetModeWithId(sgi.GameId);
                            if (gameMode != null)
                            {
                                sgi = GameStateManager.Instance.SaveGame(slot.SlotIndex);
                                slot.Setup(gameMode.Game.Name + " - " + gameMode.Name, DateTime.Now.ToString("dd-MM-yyyy"), slot.SlotIndex);
                                if (GameCamera.Instance != null)
                                {
                                    slot.SetImage(GameCamera.Instance.ThumbnailSprite);
                                    GameCamera.SaveThumbnail(slot.SlotIndex);
                                }
                                Close();
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached on every call after the first unless an overwrite was cancelled.
                ChooseMessageBox.Show(ScriptLocalization.SAVE_ERROR, ScriptLocalization.Errors.GAME_IS_ALREADY_SAVED + "!", new string[] { ScriptLocalization.OK }, null);
            }
        }
    }
}
