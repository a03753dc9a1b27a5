/*
 * Keeps a game's undo history as a list of typed UndoEntry records, saves it to JSON and rebuilds
 * it from JSON. Entries arrive through Add, which drops them while Locked is true. DoUndo takes
 * off every entry after the most recent User entry, along with that User entry, and passes each
 * one to CreateTask. CreateTask turns each entry into a reverse task queued on TaskManager, or
 * changes the score directly. Entry order matters: User entries split the history into undo steps.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace CardGameSystem
{
    [System.Serializable]
    public class UndoList
    {
        /// <summary>
        /// The history, oldest first; the rest of this class treats the entries after the last User
        /// entry as the current undo step.
        /// </summary>
        [SerializeField]
        public List<UndoEntry> undos = new List<UndoEntry>();

        public UndoList()
        {
        }

        /// <summary>
        /// While true, Add discards entries without error; Clear and FromJson ignore it.
        /// </summary>
        public bool Locked { get; set; }

        public void Clear()
        {
            undos.Clear();
        }

        public int Count
        {
            get
            {
                return undos.Count;
            }
        }

        /// <summary>
        /// Rebuilds a list from the "undos" array; each element must carry Type, Block and Data
        /// keys, and Data is passed to the subclass parser as its serialized text.
        /// </summary>
        public static UndoList FromJson(JSON json)
        {
            JSON[] arr = json.ToArray<JSON>("undos");
            // A new list starts unlocked, so Add accepts every parsed entry here.
            UndoList list = new UndoList();
            for (int i = 0; i < arr.Length; i++)
            {
                JSON d = arr[i];
                UndoEntryType type = (UndoEntryType)d.ToInt("Type");
                // The Block flag is read for every element but only applied to the entry types
                // that set it below.
                bool block = d.ToBoolean("Block");
                JSON data = d.ToJSON("Data");
                // A Type value matching no case is skipped, so that element is lost without an
                // error.
                switch (type)
                {
                    case UndoEntryType.Wait:
                        UndoWaitEntry waitEntry = UndoWaitEntry.FromJson(data.serialized);
                        list.Add(waitEntry);
                        break;
                    case UndoEntryType.Block:
                        UndoBlockEntry blockEntry = UndoBlockEntry.FromJson(data.serialized);
                        list.Add(blockEntry);
                        break;
                    case UndoEntryType.Move:
                        UndoMoveEntry moveEntry = UndoMoveEntry.FromJson(data.serialized);
                        moveEntry.Block = block;
                        list.Add(moveEntry);
                        break;
                    case UndoEntryType.Score:
                        UndoScoreEntry scoreEntry = UndoScoreEntry.FromJson(data.serialized);
                        scoreEntry.Block = block;
                        list.Add(scoreEntry);
                        break;
                    case UndoEntryType.Turn:
                        UndoTurnEntry turnEntry = UndoTurnEntry.FromJson(data.serialized);
                        turnEntry.Block = block;
                        list.Add(turnEntry);
                        break;
                    case UndoEntryType.User:
                        UndoUserEntry userEntry = UndoUserEntry.FromJson(data.serialized);
                        userEntry.Block = block;
                        list.Add(userEntry);
                        break;
                    case UndoEntryType.Drag:
                        UndoDragEntry dragEntry = UndoDragEntry.FromJson(data.serialized);
                        dragEntry.Block = block;
                        list.Add(dragEntry);
                        break;
                    case UndoEntryType.Pack:
                        UndoPackEntry packEntry = UndoPackEntry.FromJson(data.serialized);
                        packEntry.Block = block;
                        list.Add(packEntry);
                        break;
                    case UndoEntryType.MoveGroup:
                        UndoMoveGroupEntry moveGroupEntry = UndoMoveGroupEntry.FromJson(data.serialized);
                        moveGroupEntry.Block = block;
                        list.Add(moveGroupEntry);
                        break;
                    case UndoEntryType.Deal:
                        UndoDealEntry dealEntry = UndoDealEntry.FromJson(data.serialized);
                        dealEntry.Block = block;
                        list.Add(dealEntry);
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends at the end, so newest entries are last, which is the order NextUndo relies on.
        /// </summary>
        public void Add(UndoEntry entry)
        {
            if (!Locked)
            {
                undos.Add(entry);
            }
        }

        /// <summary>
        /// Writes each entry's own JSON, in list order, under "undos", the key FromJson reads back.
        /// </summary>
        public JSON ToJson()
        {
            JSON json = new JSON();
            List<JSON> array = new List<JSON>();
            for (int i = 0; i < undos.Count; i++)
            {
                array.Add(undos[i].ToJson());
            }
            json["undos"] = array;
            return json;
        }

        /// <summary>
        /// Walks back from the end, collecting entries until a User entry, then removes that User
        /// entry and everything collected. For example, with [User, Move a, User, Move b, Score c]
        /// it returns [Score c, Move b] and leaves [User, Move a]. With no User entry the whole
        /// list is returned and emptied. If the last entry is User, only that entry is removed and
        /// the result is empty.
        /// </summary>
        private UndoEntry[] NextUndo()
        {
            List<UndoEntry> nextList = new List<UndoEntry>();
            int index = -1;
            for (int i = undos.Count - 1; i >= 0; i--)
            {
                if (undos[i].Type == UndoEntryType.User)
                {
                    index = i;
                    break;
                }
                else
                {
                    // Collected newest first, so the returned array lists the reversals in reverse
                    // order of recording.
                    nextList.Add(undos[i]);
                }
            }
            if (index != -1)
            {
                undos.RemoveAt(index);
            }
            foreach (var item in nextList)
            {
                undos.Remove(item);
            }
            return nextList.ToArray();
        }

        /// <summary>
        /// Maps one entry to the action that reverses it. Most types queue a task with IsUndo set;
        /// Score changes the score at once and User does nothing, since it only marks a step
        /// boundary.
        /// </summary>
        public static void CreateTask(UndoEntry entry)
        {
            switch (entry.Type)
            {
                case UndoEntryType.Wait:
                    UndoWaitEntry waitEntry = entry as UndoWaitEntry;
                    if (waitEntry != null)
                    {
                        CardTaskWait task = new CardTaskWait();
                        TaskManager.Instance.AddTask(task);
                    }
                    break;
                case UndoEntryType.User:
                    break;
                case UndoEntryType.Block:
                    UndoBlockEntry blockEntry = entry as UndoBlockEntry;
                    if (blockEntry != null)
                    {
                        CardTaskBlock task = new CardTaskBlock(blockEntry.waitTime, blockEntry.taskTime, null);
                        TaskManager.Instance.AddTask(task);
                    }
                    break;
                case UndoEntryType.Pack:
                    UndoPackEntry packEntry = entry as UndoPackEntry;
                    if (packEntry != null)
                    {
                        Deck sourceDeck = DeckManager.GetDeck(packEntry.sourceDeckId);
                        Deck targetDeck = DeckManager.GetDeck(packEntry.targetDeckId);

                        // Pack rules, if the target deck has any, are stepped back one turn before
                        // the cards are turned from the target deck back to the source deck.
                        IPackRules packRules = targetDeck.GetComponent<IPackRules>();
                        if (packRules != null)
                        {
                            packRules.Turn(-1);
                        }

                        GameControl.TurnDeck(targetDeck, sourceDeck, packEntry.turnDir, true);
                    }
                    break;
                case UndoEntryType.Move:
                    UndoMoveEntry moveEntry = entry as UndoMoveEntry;
                    CardTaskMove moveTask = new CardTaskMove(moveEntry.waitTime, moveEntry.taskTime, null);
                    moveTask.IsUndo = true;
                    Deck targetD = DeckManager.GetDeck(moveEntry.targetDeckId);
                    Deck sourceD = DeckManager.GetDeck(moveEntry.sourceDeckId);
                    // The card is fetched from the target deck, where the recorded move left it,
                    // and the decks are passed to Setup with target first and source second.
                    Card card = targetD.GetCard(moveEntry.cardId);
                    moveTask.Setup(card, targetD, sourceD);
                    TaskManager.Instance.AddTask(moveTask);
                    break;
                case UndoEntryType.Turn:
                    UndoTurnEntry turnEntry = entry as UndoTurnEntry;
                    CardTaskTurn taskTurn = new CardTaskTurn(turnEntry.waitTime, turnEntry.taskTime, null);
                    taskTurn.IsUndo = true;
                    // Only turn entries copy the stored Block flag onto their task; the move, drag
                    // and pack cases do not use it.
                    taskTurn.Blocking = turnEntry.Block;
                    Card turnCard = CardManager.Get(turnEntry.cardId);
                    taskTurn.Setup(turnCard, turnEntry.turnDir, true);
                    TaskManager.Instance.AddTask(taskTurn);
                    break;
                case UndoEntryType.Score:
                    UndoScoreEntry scoreEntry = entry as UndoScoreEntry;
                    // Applied immediately rather than queued, so the score changes before any
                    // queued animation runs. For example, Scores 50 and an entry Score of 10 give
                    // 40.
                    GameStateManager.Instance.Scores -= scoreEntry.Score;
                    break;
                case UndoEntryType.Drag:
                    UndoDragEntry dragEntry = entry as UndoDragEntry;
                    Deck dragTargetD = DeckManager.GetDeck(dragEntry.targetDeckId);
                    Deck dragSourceD = DeckManager.GetDeck(dragEntry.sourceDeckId);
                    CardTaskTouch dragTask = new CardTaskTouch(null);
                    dragTask.IsUndo = true;
                    dragTask.Setup(dragTargetD, dragSourceD, dragEntry.cardId);
                    TaskManager.Instance.AddTask(dragTask);
                    break;

                case UndoEntryType.MoveGroup:
                    UndoMoveGroupEntry moveGroupEntry = entry as UndoMoveGroupEntry;
                    Deck moveGroupTargetD = DeckManager.GetDeck(moveGroupEntry.targetDeckId);
                    Deck moveGroupSourceD = DeckManager.GetDeck(moveGroupEntry.sourceDeckId);
                    CardTaskMoveGroup moveGroupTask = new CardTaskMoveGroup(moveGroupEntry.waitTime, null);
                    moveGroupTask.IsUndo = true;
                    // Group moves are always blocking during undo, whatever Block was stored.
                    moveGroupTask.Blocking = true;
                    moveGroupTask.Setup(moveGroupEntry.interval, moveGroupEntry.taskTime, moveGroupTargetD, moveGroupSourceD, moveGroupEntry.cardCount);
                    TaskManager.Instance.AddTask(moveGroupTask);
                    break;

                case UndoEntryType.Deal:
                    UndoDealEntry undoDealEntry = entry as UndoDealEntry;
                    CardTaskDeal taskDeal = new CardTaskDeal(undoDealEntry.waitTime, undoDealEntry.interval, undoDealEntry.taskTime, null);
                    // Deal data is added last to first, so cards are returned in the reverse order
                    // in which they were dealt.
                    for (int i = undoDealEntry.dealData.Count - 1; i >= 0; i--)
                    {
                        TaskDealData dealData = undoDealEntry.dealData[i];
                        taskDeal.AddCard(dealData.targetDeckId, dealData.sourceDeckId, dealData.cardId, dealData.turn);
                    }
                    TaskManager.Instance.AddTask(taskDeal);
                    break;
            }
        }

        public void DoUndo()
        {
            // Nothing happens unless at least two entries exist, so a history holding one entry
            // cannot be undone.
            if (undos.Count > 1)
            {
                // The counter and the UndoScore penalty are applied before NextUndo runs. They
                // still apply when the step turns out empty, for example when the last entry is a
                // User entry.
                GameStateManager.Instance.UndoCount++;
                GameStateManager.Instance.Scores -= GameStateManager.Instance.UndoScore;
                UndoEntry[] nextEntry = NextUndo();
                if (nextEntry.Length > 0)
                {
                    // Tasks are created newest first, so queued reversals undo the step in reverse
                    // order of recording.
                    for (int i = 0; i < nextEntry.Length; i++)
                    {
                        CreateTask(nextEntry[i]);
                    }
                }
            }
        }
    }
}
