/*
 * Turns card game events into score changes and also charges a time penalty. Each handler
 * subscribed in OnEnable asks FindEntry for the first ScoreEntry whose suit, rank, decks, game
 * state, group conditions, event, undo flag and card index fit the event. It then passes that
 * entry's Score to the static AddScore delegate for any listener. Awake resolves each GroupMatch
 * name to a DeckGroup before events arrive. Separately, Update lowers
 * GameStateManager.Instance.Scores by SubScore each time game time enters a new
 * SubScoreEverySeconds interval, and records the charged intervals in SubScoreTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace CardGameSystem
{
    public class GameScoreManager : MonoBehaviour
    {
        /// <summary>
        /// A separate type from GameMessageManager.GameEvent, even where value names are equal.
        /// Unity saves enum fields by their integer value, so new values belong at the end.
        /// </summary>
        [Serializable]
        public enum GameEvent
        {
            CardTurnBegan,
            CardTurnEnded,
            CardMoveBegan,
            CardMoveEnded,
            DeckTurnBegan,
            DeckTurnEnded
        }

        /// <summary>
        /// Entries are tried in list order and the first one that passes earns its Score, so more
        /// specific entries go first.
        /// </summary>
        [Serializable]
        public class ScoreEntry
        {
            public bool SourceIsSameAccepted = false;
            /// <summary>
            /// Rank and Suit are tested against the event's card by GameUtil.IsRankNeeded and
            /// GameUtil.IsSuitNeeded, which decide what counts as a match.
            /// </summary>
            public int Rank;
            /// <summary>
            /// -1 accepts any move index, and the default 0 limits move events to index 0. Turn
            /// events pass no index, so this value does not filter them.
            /// </summary>
            public int CardIndex = 0;
            public Suit Suit;
            public GameEvent Event;
            [SerializeField]
            public GameState GameState;
            /// <summary>
            /// When false, events raised as an undo get no score from this entry.
            /// </summary>
            public bool AcceptUndo = false;
            public GroupMatch[] Matches;
            public int Score = 0;
        }

        [SerializeField]
        public List<ScoreEntry> ScoreEntries = new List<ScoreEntry>();

        /// <summary>
        /// Static, so it is shared by all instances. The handlers check it for null, and with no
        /// listener the score is dropped without notice.
        /// </summary>
        public static Action<int> AddScore;

        public string Id = string.Empty;
        /// <summary>
        /// Number of penalty intervals already charged. Update raises it and never lowers it.
        /// </summary>
        public int SubScoreTime = 0;
        /// <summary>
        /// Interval length in seconds, used as a divisor in Update, so it has to be above zero. A
        /// value of 0 throws DivideByZeroException every frame.
        /// </summary>
        public int SubScoreEverySeconds = 10;
        /// <summary>
        /// Points taken from GameStateManager.Instance.Scores for each new interval.
        /// </summary>
        public int SubScore = 2;

        /// <summary>
        /// The static events hold references to this component, so OnDisable removes the same six
        /// handlers.
        /// </summary>
        private void OnEnable()
        {
            CardGameSetup.OnCardTurnBegan += GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardTurnEnded += GameManager_OnCardTurnEnded;
            CardGameSetup.OnDeckTurnBegan += GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded += GameManager_OnDeckTurnEnded;
            CardGameSetup.OnCardMoveBegan += GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded += GameManager_OnCardMoveEnded;
        }

        private void OnDisable()
        {
            CardGameSetup.OnCardTurnBegan -= GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardTurnEnded -= GameManager_OnCardTurnEnded;
            CardGameSetup.OnDeckTurnBegan -= GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded -= GameManager_OnDeckTurnEnded;
            CardGameSetup.OnCardMoveBegan -= GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded -= GameManager_OnCardMoveEnded;
        }

        /// <summary>
        /// Same name resolution as in GameMessageManager.Awake. A missing or inactive object leaves
        /// Group unresolved, and CheckMatches then ignores that condition.
        /// </summary>
        private void Awake()
        {

            foreach (ScoreEntry entry in ScoreEntries)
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
        /// The card's current deck is the source and the event's deck is the target. No move index
        /// is passed, so CardIndex does not filter turns.
        /// </summary>
        private void GameManager_OnCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(card.CurrDeck, deck, card, GameEvent.CardTurnBegan, IsUndo);
            if (entry != null)
            {
                if (AddScore != null)
                {
                    AddScore(entry.Score);
                }
            }
        }

        private void GameManager_OnCardTurnEnded(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(card.CurrDeck, deck, card, GameEvent.CardTurnEnded, IsUndo);
            if (entry != null)
            {
                if (AddScore != null)
                {
                    AddScore(entry.Score);
                }
            }
        }

        /// <summary>
        /// FindEntry already filters by moveIndex, so the check below only changes the result when
        /// moveIndex is -1; in that case only entries with CardIndex -1 score. If the first entry
        /// is dropped here, later entries are not searched.
        /// </summary>
        private void GameManager_OnCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(source, target, card, GameEvent.CardMoveEnded, IsUndo, moveIndex);
            if (entry != null)
            {
                if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                {
                    if (AddScore != null)
                    {
                        AddScore(entry.Score);
                    }
                }
            }
        }

        private void GameManager_OnCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(source, target, card, GameEvent.CardMoveBegan, IsUndo, moveIndex);
            if (entry != null)
            {
                if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                {
                    if (AddScore != null)
                    {
                        AddScore(entry.Score);
                    }
                }
            }
        }

        private void GameManager_OnDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(source, target, card, GameEvent.DeckTurnBegan, IsUndo);
            if (entry != null)
            {
                if (AddScore != null)
                {
                    AddScore(entry.Score);
                }
            }
        }

        private void GameManager_OnDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo)
        {
            // Find score entry and add score
            ScoreEntry entry = FindEntry(source, target, card, GameEvent.DeckTurnEnded, IsUndo);
            if (entry != null)
            {
                if (AddScore != null)
                {
                    AddScore(entry.Score);
                }
            }
        }

        /// <summary>
        /// Same rule as GameMessageManager.CheckMatches: all And conditions must pass, and when any
        /// Or condition exists, at least one of them must pass. Null arrays, null matches and
        /// unresolved groups add no condition.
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
                                // Every Or match sets this, including one whose GroupType or
                                // Compare matches no case. Such a match then only counts as a
                                // failed alternative.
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
                // Example: two Or matches, TargetDeck Equal B and TargetDeck Equal C, with the
                // target in B give a count of 1 and true. An array with only And matches returns
                // true here, since none of them returned false.
                return (has_or == false) ? true : has_or && valid_condition > 0;
            }
            return true;
        }

        /// <summary>
        /// Returns the first entry passing the suit, rank, same-deck, game state, group, event and
        /// undo checks, or null. A move passes its index, and an entry for another card index than
        /// -1 is skipped.
        /// </summary>
        private ScoreEntry FindEntry(Deck source, Deck target, Card card, GameEvent gameEvent, bool IsUndo, int moveIndex = -1)
        {
            foreach (ScoreEntry entry in ScoreEntries)
            {
                // Suit and rank are not checked for a null card, so such events are filtered by
                // decks, state, event and undo only.
                if (card != null && !GameUtil.IsSuitNeeded(card, entry.Suit))
                {
                    continue;
                }
                if (card != null && !GameUtil.IsRankNeeded(card, entry.Rank))
                {
                    continue;
                }
                if (!entry.SourceIsSameAccepted && source == target)
                {
                    continue;
                }
                // Assumes CardGameSetup.Setup is assigned whenever these events are raised.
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
                // An undo skips this entry and the search continues, so a later entry with
                // AcceptUndo set can still score the undo.
                if (IsUndo && !entry.AcceptUndo)
                {
                    continue;
                }
                // Example: moveIndex 1 keeps entries with CardIndex 1 or -1 and skips one with the
                // default 0.
                if (moveIndex != -1 && entry.CardIndex != -1 && entry.CardIndex != moveIndex)
                {
                    continue;
                }
                return entry;
            }
            return null;
        }

        /// <summary>
        /// Same test as GameMessageManager.CheckGameState: true when any of Play, AutoSolve, Deal,
        /// Solved or Failed is set in both masks. For example, Deal|Solved against a current Solved
        /// gives true.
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
        /// Runs every frame, and integer division counts whole intervals. With SubScoreEverySeconds
        /// 10 and SubScore 2, a game time of 35 s gives nonSub 3; if SubScoreTime was 2, it becomes
        /// 3 and Scores drops by 2. If time jumps from 5 s to 35 s between frames, the penalty is
        /// taken once, not three times, because SubScoreTime is set straight to 3.
        /// </summary>
        private void Update()
        {
            int sec = (int)GameStateManager.Instance.GameTime.TotalSeconds;
            int nonSub = sec / SubScoreEverySeconds;
            // Strictly greater, so each interval is charged at most once. If game time falls back,
            // nothing is charged until nonSub exceeds the stored count again, since this method
            // never lowers SubScoreTime.
            if (nonSub > SubScoreTime)
            {
                SubScoreTime = nonSub;
                GameStateManager.Instance.Scores -= SubScore;
            }
        }
    }
}
