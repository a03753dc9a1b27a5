/*
 * Shows player messages in response to card game events that CardGameSetup raises as static
 * events. Each handler asks FindEntry for the first MessageEntry in the inspector list whose
 * event, current game state, deck-group conditions and card index fit the event. ShowMessage then
 * displays that entry as a timed notification or as a dialog. Awake has to run before events
 * arrive, because it resolves each GroupMatch name to the DeckGroup component that CheckMatches
 * relies on. OnEnable and OnDisable tie the subscriptions to the time this component is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


namespace CardGameSystem
{
    public class GameMessageManager : MonoBehaviour
    {
        /// <summary>
        /// Selects how ShowMessage presents an entry: Notification shows localized text for three
        /// seconds, and Dialog opens a box titled "Invalid Move" with a single OK button.
        /// </summary>
        [Serializable]
        public enum MessageType
        {
            Notification,
            Dialog
        }
        /// <summary>
        /// Unity saves enum fields by their integer value, so inserting or reordering values here
        /// changes which event the already configured entries refer to. New values belong at the
        /// end.
        /// </summary>
        [Serializable]
        public enum GameEvent
        {
            CardTurnBegan,
            CardTurnEnded,
            CardMoveBegan,
            CardMoveEnded,
            DeckTurnBegan,
            DeckTurnEnded,
            CardPickFailed,
            DeckFailed,
            DealBegan,
            CardMoveFailed
        }

        /// <summary>
        /// One configurable rule. FindEntry tests entries in list order and the first one that
        /// passes wins, so more specific entries must come before general ones.
        /// </summary>
        [Serializable]
        public class MessageEntry
        {
            /// <summary>
            /// When false, the entry is skipped for any event whose source and target are the same
            /// deck reference. Card-turn, pick-failed and deck-failed events pass a null source, so
            /// for them only a null target trips this check.
            /// </summary>
            public bool SourceIsSameAccepted = false;
            /// <summary>
            /// -1 accepts any card position. The default 0 means a new entry for a move event fires
            /// only for the move with index 0, and for CardMoveFailed only when the target deck's
            /// Count is 0.
            /// </summary>
            public int CardIndex = 0;
            public GameEvent Event;
            /// <summary>
            /// Bit mask of the states in which the entry may fire. CheckGameState needs at least
            /// one of Play, AutoSolve, Deal, Solved or Failed to be set in both this mask and the
            /// current state, so a mask with none of them never fires.
            /// </summary>
            [SerializeField]
            public GameState GameState;
            /// <summary>
            /// Deck-group conditions evaluated by CheckMatches. Each GroupName is resolved to a
            /// DeckGroup once, in Awake.
            /// </summary>
            public GroupMatch[] Matches;
            /// <summary>
            /// For notifications this is a localization term, and the text is shown as-is when the
            /// lookup gives null or empty. Dialogs show it unchanged. When Message is null, the
            /// handlers find the entry but show nothing.
            /// </summary>
            public string Message;
            public MessageType MessageType;
        }

        [SerializeField]
        public List<MessageEntry> MessageEntries = new List<MessageEntry>();

        private void OnEnable()
        {
            CardGameSetup.OnCardTurnBegan += GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardPickFailed += GameManager_OnCardPickFailed;
            CardGameSetup.OnDeckFailed += GameManager_OnDeckFailed;
            CardGameSetup.OnDeckTurnBegan += GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded += GameManager_OnDeckTurnEnded;
            CardGameSetup.OnCardMoveBegan += GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded += GameManager_OnCardMoveEnded;
            CardGameSetup.OnDealBegan += GameManager_OnDealBegan;
            CardGameSetup.OnDealEnded += GameManager_OnDealEnded;
            CardGameSetup.OnCardMoveFailed += GameManager_OnCardMoveFailed;
        }

        /// <summary>
        /// The static events hold references to this component, so these removals must mirror
        /// OnEnable exactly. Otherwise a disabled or destroyed manager would keep receiving events.
        /// </summary>
        private void OnDisable()
        {
            CardGameSetup.OnCardTurnBegan -= GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardPickFailed -= GameManager_OnCardPickFailed;
            CardGameSetup.OnDeckFailed -= GameManager_OnDeckFailed;
            CardGameSetup.OnDeckTurnBegan -= GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded -= GameManager_OnDeckTurnEnded;
            CardGameSetup.OnCardMoveBegan -= GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded -= GameManager_OnCardMoveEnded;
            CardGameSetup.OnDealBegan -= GameManager_OnDealBegan;
            CardGameSetup.OnDealEnded -= GameManager_OnDealEnded;
            CardGameSetup.OnCardMoveFailed -= GameManager_OnCardMoveFailed;
        }

        /// <summary>
        /// Resolves group names once, before any event arrives. GameObject.Find only finds active
        /// objects, and GetComponent gives null when the object has no DeckGroup. When no object is
        /// found, Group keeps its previous value. A null Group makes CheckMatches ignore that
        /// condition rather than fail it.
        /// </summary>
        private void Awake()
        {
            foreach (MessageEntry entry in MessageEntries)
            {
                foreach (GroupMatch match in entry.Matches)
                {
                    GameObject obj = GameObject.Find(match.GroupName);
                    if (obj != null)
                    {
                        match.Group = obj.GetComponent<DeckGroup>();
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on MessageType. Any other value shows nothing.
        /// </summary>
        void ShowMessage(MessageEntry entry)
        {
            switch (entry.MessageType)
            {
                case MessageType.Notification:
                    // Get returns the translation for the term. When that is null or empty, the
                    // raw Message text is shown instead, so an entry can hold either a term or
                    // plain text.
                    var msg = I2.Loc.ScriptLocalization.Get(entry.Message);
                    ZalveTia.NotifyPanel.Show(
                        string.IsNullOrEmpty(msg) ? entry.Message : msg,
                        ZalveTia.NotifyPanel.Position, 3f);
                    break;
                case MessageType.Dialog:
                    // The title and button label are fixed strings, and Message goes in unchanged
                    // as the body.
                    ChooseMessageBox.Show("Invalid Move", entry.Message, new string[] { "OK" });
                    break;

            }
        }

        private void GameManager_OnDealEnded()
        {
        }

        private void GameManager_OnDealBegan()
        {
            var entry = FindEntry(GameEvent.DealBegan);
            if (entry != null)
            {

            }
        }

        /// <summary>
        /// Looks up with the card's current deck as source and the failed target deck as target,
        /// but without a move index. FindEntry therefore accepts any CardIndex, and the index
        /// filter happens here against the target deck's Count. Example: CardIndex 3 shows only
        /// when deck.Count is 3, while -1 shows on every failed move that matched.
        /// </summary>
        private void GameManager_OnCardMoveFailed(Card card, Deck deck)
        {
            MessageEntry entry = FindEntry(card.CurrDeck, deck, GameEvent.CardMoveFailed);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    int i = deck.Count;
                    if (entry.CardIndex == -1 || entry.CardIndex == i)
                    {
                        ShowMessage(entry);
                    }
                }
            }
        }

        /// <summary>
        /// FindEntry already skips entries whose CardIndex differs from a moveIndex other than -1,
        /// so in that case the index check below always holds. When moveIndex is -1, only entries
        /// with CardIndex -1 are shown. Only the first matching entry is considered: if it is
        /// dropped here, later entries are not tried.
        /// </summary>
        private void GameManager_OnCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            // Find message entry
            MessageEntry entry = FindEntry(source, target, GameEvent.CardMoveEnded, moveIndex);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                    {
                        ShowMessage(entry);
                    }
                }
            }

        }

        /// <summary>
        /// Same lookup and index rule as the move-ended handler, applied at the start of a move.
        /// IsUndo is not consulted, so undone moves show messages too.
        /// </summary>
        private void GameManager_OnCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            // Find message entry
            MessageEntry entry = FindEntry(source, target, GameEvent.CardMoveBegan, moveIndex);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                    {
                        ShowMessage(entry);
                    }
                }
            }
        }

        /// <summary>
        /// No source deck is passed, so source-deck conditions in Matches are tested against null,
        /// and SourceIsSameAccepted only matters when deck is null.
        /// </summary>
        private void GameManager_OnCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            // Find message entry
            MessageEntry entry = FindEntry(null, deck, GameEvent.CardTurnBegan);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    ShowMessage(entry);
                }
            }

        }

        private void GameManager_OnCardPickFailed(Deck deck, Card card)
        {
            // Find message entry
            MessageEntry entry = FindEntry(null, deck, GameEvent.CardPickFailed);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    ShowMessage(entry);
                }
            }
        }

        private void GameManager_OnDeckFailed(Deck deck)
        {
            // Find message entry
            MessageEntry entry = FindEntry(null, deck, GameEvent.DeckFailed);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    ShowMessage(entry);
                }
            }
        }

        /// <summary>
        /// Both decks are passed, so group conditions on either the source side or the target side
        /// apply.
        /// </summary>
        private void GameManager_OnDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo)
        {
            int Total = source.Count + target.Count;
            // Find message entry
            MessageEntry entry = FindEntry(source, target, GameEvent.DeckTurnBegan);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    ShowMessage(entry);
                }
            }
        }

        private void GameManager_OnDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo)
        {
            // Find message entry
            MessageEntry entry = FindEntry(source, target, GameEvent.DeckTurnEnded);
            if (entry != null)
            {
                if (entry.Message != null)
                {
                    ShowMessage(entry);
                }
            }
        }

        /// <summary>
        /// Returns true when any of the five known flags is set in both masks. Example: state
        /// Play|Deal with current Deal gives true. State Play|Solved with current AutoSolve gives
        /// false, and state 0 gives false for any current value.
        /// </summary>
        private bool CheckGameState(GameState state, GameState curr)
        {
            if ((state & GameState.Play) == GameState.Play)
            {
                if ((curr & GameState.Play) == GameState.Play) return true;
            }
            if ((state & GameState.AutoSolve) == GameState.AutoSolve)
            {
                if ((curr & GameState.AutoSolve) == GameState.AutoSolve) return true;
            }
            if ((state & GameState.Deal) == GameState.Deal)
            {
                if ((curr & GameState.Deal) == GameState.Deal) return true;
            }
            if ((state & GameState.Solved) == GameState.Solved)
            {
                if ((curr & GameState.Solved) == GameState.Solved) return true;
            }
            if ((state & GameState.Failed) == GameState.Failed)
            {
                if ((curr & GameState.Failed) == GameState.Failed) return true;
            }
            return false;
        }

        /// <summary>
        /// Every And match must hold, and if any Or match exists, at least one of the Or matches
        /// must hold. A null array, a null match or an unresolved Group counts as no condition. So
        /// an entry whose groups all failed to resolve matches any decks.
        /// </summary>
        private bool CheckMatches(Deck source, Deck target, GroupMatch[] matches)
        {
            int valid_condition = 0;
            bool has_or = false;
            if (matches != null)
            {
                foreach (GroupMatch match in matches)
                {
                    if (match != null)
                    {
                        if (match.Group != null)
                        {
                            // A failing And condition returns false at once, so later matches are
                            // not looked at.
                            if (match.MatchType == GroupMatchType.And)
                            {
                                switch (match.GroupType)
                                {
                                    case EffectGroup.SourceDeck:
                                        {
                                            switch (match.Compare)
                                            {
                                                case EffectCompare.Equal:
                                                    {
                                                        if (!match.Group.HasDeck(source))
                                                        {
                                                            return false;
                                                        }
                                                        break;
                                                    }
                                                case EffectCompare.NotEqual:
                                                    {
                                                        if (match.Group.HasDeck(source))
                                                        {
                                                            return false;
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                    case EffectGroup.TargetDeck:
                                        {
                                            switch (match.Compare)
                                            {
                                                case EffectCompare.Equal:
                                                    {
                                                        if (!match.Group.HasDeck(target))
                                                        {
                                                            return false;
                                                        }
                                                        break;
                                                    }
                                                case EffectCompare.NotEqual:
                                                    {
                                                        if (match.Group.HasDeck(target))
                                                        {
                                                            return false;
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // Set for every Or match, including one whose GroupType or Compare
                                // hits no case below. Such a match adds nothing to the count and
                                // only counts as a failed alternative.
                                has_or = true;
                                switch (match.GroupType)
                                {
                                    case EffectGroup.SourceDeck:
                                        {
                                            switch (match.Compare)
                                            {
                                                case EffectCompare.Equal:
                                                    {
                                                        if (match.Group.HasDeck(source))
                                                        {
                                                            valid_condition++;
                                                        }
                                                        break;
                                                    }
                                                case EffectCompare.NotEqual:
                                                    {
                                                        if (!match.Group.HasDeck(source))
                                                        {
                                                            valid_condition++;
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                    case EffectGroup.TargetDeck:
                                        {
                                            switch (match.Compare)
                                            {
                                                case EffectCompare.Equal:
                                                    {
                                                        if (match.Group.HasDeck(target))
                                                        {
                                                            valid_condition++;
                                                        }
                                                        break;
                                                    }
                                                case EffectCompare.NotEqual:
                                                    {
                                                        if (!match.Group.HasDeck(target))
                                                        {
                                                            valid_condition++;
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
                // Example: [And SourceDeck Equal A, Or TargetDeck Equal B, Or TargetDeck Equal C]
                // with the source in A and the target in C gives valid_condition 1 and true. With
                // the target in neither B nor C, it gives 0 and false. With no Or matches, the
                // result is true once all And matches have passed.
                return (has_or == false) ? true : has_or && valid_condition > 0;
            }
            return true;
        }

        /// <summary>
        /// Returns the first entry passing the same-deck, game state, group and event checks, or
        /// null. The event check comes after the group checks, so those also run for entries of other
        /// events. A move passes its index, and an entry for another card index than -1 is skipped.
        /// </summary>
        private MessageEntry FindEntry(Deck source, Deck target, GameEvent gameEvent, int moveIndex = -1)
        {
            foreach (MessageEntry entry in MessageEntries)
            {
                // Reference comparison, so two null decks also count as the same deck.
                if (!entry.SourceIsSameAccepted && source == target)
                {
                    continue;
                }
                // Reads the current state from CardGameSetup.Setup, which has to be assigned
                // before any event reaches this overload.
                if (!CheckGameState(entry.GameState, CardGameSetup.Setup.GameState))
                {
                    continue;
                }
                if (!CheckMatches(source, target, entry.Matches))
                {
                    continue;
                }
                if (entry.Event != gameEvent)
                {
                    continue;
                }
                // Example: moveIndex 2 skips an entry with CardIndex 0 but keeps one with 2 or -1.
                // Non-move events pass -1, which keeps every entry.
                if (moveIndex != -1 && entry.CardIndex != -1 && entry.CardIndex != moveIndex)
                {
                    continue;
                }
                return entry;
            }
            return null;
        }

        /// <summary>
        /// Event-only lookup for events without decks. It skips null entries and returns null while
        /// CardGameSetup.Setup is null. It does not look at SourceIsSameAccepted, Matches or
        /// CardIndex.
        /// </summary>
        private MessageEntry FindEntry(GameEvent gameEvent)
        {
            foreach (MessageEntry entry in MessageEntries)
            {
                if (entry == null || CardGameSetup.Setup == null)
                {
                    continue;
                }
                if (!CheckGameState(entry.GameState, CardGameSetup.Setup.GameState))
                {
                    continue;
                }
                if (entry.Event != gameEvent)
                {
                    continue;
                }
                return entry;
            }
            return null;
        }
    }
}
