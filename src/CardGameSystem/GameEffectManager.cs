/*
 * Plays visual effects when CardGameSetup raises its static card-game events. Each handler asks
 * FindEntry for the first configured EffectEntry whose event, game state, same-deck rule and
 * deck-group matches fit. PlayEffect then picks one effect prefab from that entry, spawns it at
 * the card or a deck and calls DoEffect. Group names are resolved to DeckGroup components once in
 * Awake. An entry's EffectIndex is shared state that the deal handler and the per-move modes
 * rewrite between plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    public class GameEffectManager : MonoBehaviour
    {
        /// <summary>
        /// One rule set up in the inspector. Entries are tried in list order, and the first that
        /// fits an event is used.
        /// </summary>
        [Serializable]
        public class EffectEntry
        {
            /// <summary>
            /// When false, the entry is skipped whenever source and target are the same deck
            /// reference, including when both are null.
            /// </summary>
            public bool SourceIsSameAccepted;

            /// <summary>
            /// -1 accepts any move index. Any other value limits the entry to the move with that
            /// index.
            /// </summary>
            public int CardIndex;

            public GameEvent Event;
            public EffectPosition Position;

            [SerializeField]
            public GameState GameState;

            public GroupMatch[] Matches;
            /// <summary>
            /// Index into Effects used by PlayEffect. Depending on EffectMode it is rewritten at
            /// deal or at play time; other modes keep the stored value.
            /// </summary>
            public int EffectIndex;

            public EffectMode EffectMode;
            public GameEffect[] Effects;
        }

        [Serializable]
        public enum GameEvent
        {
            CardTurnBegan = 0,
            CardTurnEnded = 1,

            CardMoveBegan = 2,
            CardMoveEnded = 3,

            DeckTurnBegan = 4,
            DeckTurnEnded = 5,

            CardPickFailed = 6,
            DeckFailed = 7
        }

        private bool leftHanded;
        /// <summary>
        /// Added to every spawn position, shifting effects 80 units along z from the card or deck
        /// they appear on.
        /// </summary>
        private Vector3 moveZ = new Vector3(0, 0, 80);

        [SerializeField]
        public List<EffectEntry> EffectEntries = new List<EffectEntry>();

        /// <summary>
        /// Subscribing here and removing the same handlers in OnDisable keeps a disabled or
        /// destroyed manager from receiving these static events.
        /// </summary>
        private void OnEnable()
        {
            CardGameSetup.OnCardTurnBegan += GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardPickFailed += GameManager_OnCardPickFailed;
            CardGameSetup.OnDeckFailed += GameManager_OnDeckFailed;

            CardGameSetup.OnDealBegan += GameManager_OnDealBegan;

            CardGameSetup.OnDeckTurnBegan += GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded += GameManager_OnDeckTurnEnded;

            CardGameSetup.OnCardMoveBegan += GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded += GameManager_OnCardMoveEnded;

            leftHanded = GameControlSettings.LeftHand;
        }

        private void OnDisable()
        {
            CardGameSetup.OnCardTurnBegan -= GameManager_OnCardTurnBegan;
            CardGameSetup.OnCardPickFailed -= GameManager_OnCardPickFailed;
            CardGameSetup.OnDeckFailed -= GameManager_OnDeckFailed;

            CardGameSetup.OnDealBegan -= GameManager_OnDealBegan;

            CardGameSetup.OnDeckTurnBegan -= GameManager_OnDeckTurnBegan;
            CardGameSetup.OnDeckTurnEnded -= GameManager_OnDeckTurnEnded;

            CardGameSetup.OnCardMoveBegan -= GameManager_OnCardMoveBegan;
            CardGameSetup.OnCardMoveEnded -= GameManager_OnCardMoveEnded;
        }

        /// <summary>
        /// Resolves each match's GroupName to a DeckGroup once. GameObject.Find only finds active
        /// objects. A name that finds nothing leaves Group unset, and CheckMatches then ignores
        /// that condition.
        /// </summary>
        private void Awake()
        {
            foreach (EffectEntry entry in EffectEntries)
            {
                foreach (GroupMatch match in entry.Matches)
                {
                    var go = GameObject.Find(match.GroupName);
                    if (go != null)
                        match.Group = go.GetComponent<DeckGroup>();
                }
            }
        }

        /// <summary>
        /// Fixes one effect for each RandomPerGame entry at every deal. Integer Random.Range
        /// excludes its upper bound, so with 4 effects the index is 0 to 3.
        /// </summary>
        private void GameManager_OnDealBegan()
        {
            foreach (EffectEntry entry in EffectEntries)
            {
                if (entry.EffectMode == EffectMode.RandomPerGame)
                {
                    entry.EffectIndex = UnityEngine.Random.Range(0, entry.Effects.Length);
                }
            }
        }

        /// <summary>
        /// Turn events pass null as the source to FindEntry, so the same-deck rule only rejects
        /// them if deck is null. PlayEffect receives the deck as both source and target.
        /// </summary>
        private void GameManager_OnCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            var entry = FindEntry(null, deck, GameEvent.CardTurnBegan);
            if (entry != null)
                PlayEffect(deck, deck, card, entry);
        }

        private void GameManager_OnCardPickFailed(Deck deck, Card card)
        {
            var entry = FindEntry(null, deck, GameEvent.CardPickFailed);
            if (entry != null)
                PlayEffect(deck, deck, card, entry);
        }

        private void GameManager_OnDeckFailed(Deck deck)
        {
            var entry = FindEntry(null, deck, GameEvent.DeckFailed);
            // No card exists for this event, so an entry positioned on the card spawns nothing.
            if (entry != null)
                PlayEffect(deck, deck, null, entry);
        }

        private void GameManager_OnCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            var entry = FindEntry(source, target, GameEvent.CardMoveEnded, moveIndex);
            if (entry != null)
            {
                // FindEntry already skips entries for another index. This test still matters when
                // moveIndex is -1, because then only entries with CardIndex -1 play.
                if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                {
                    PlayEffect(source, target, card, entry);
                }
            }
        }

        private void GameManager_OnCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            var entry = FindEntry(source, target, GameEvent.CardMoveBegan, moveIndex);
            if (entry != null)
            {
                if (entry.CardIndex == -1 || entry.CardIndex == moveIndex)
                {
                    PlayEffect(source, target, card, entry);
                }
            }
        }

        private void GameManager_OnDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo)
        {
            var entry = FindEntry(source, target, GameEvent.DeckTurnBegan);
            if (entry != null)
                PlayEffect(source, target, card, entry);
        }

        private void GameManager_OnDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo)
        {
            var entry = FindEntry(source, target, GameEvent.DeckTurnEnded);
            if (entry != null)
                PlayEffect(source, target, card, entry);
        }

        /// <summary>
        /// And conditions must all hold, and the method returns false on the first one that fails.
        /// Or conditions, when any exist, need at least one hit. Example: an And on TargetDeck
        /// Equal A plus Or conditions on SourceDeck Equal B and SourceDeck Equal C passes when the
        /// target is in A and the source is in C (match = 1).
        /// </summary>
        private bool CheckMatches(Deck source, Deck target, GroupMatch[] matches)
        {
            int match = 0;
            bool orsmatch = false;
            // A null array means there is no group restriction, so the entry passes.
            if (matches != null)
            {
                foreach (var gm in matches)
                {
                    // Ignored conditions include null ones and those whose group was not resolved
                    // in Awake. GroupType or Compare values not handled below also have no effect.
                    if (gm == null) continue;
                    if (gm.Group == null) continue;
                    if (gm.MatchType == GroupMatchType.And)
                    {
                        switch (gm.GroupType)
                        {
                            case EffectGroup.SourceDeck:

                                switch (gm.Compare)
                                {
                                    case EffectCompare.Equal:
                                        if (!gm.Group.HasDeck(source))
                                            return false;
                                        break;
                                    case EffectCompare.NotEqual:
                                        if (gm.Group.HasDeck(source))
                                            return false;
                                        break;
                                }

                                break;
                            case EffectGroup.TargetDeck:
                                switch (gm.Compare)
                                {
                                    case EffectCompare.Equal:
                                        if (!gm.Group.HasDeck(target))
                                            return false;
                                        break;
                                    case EffectCompare.NotEqual:
                                        if (gm.Group.HasDeck(target))
                                            return false;
                                        break;
                                }

                                break;
                        }
                    }
                    else
                    {
                        // Records that an Or condition exists even when it misses, so the result
                        // then requires match > 0.
                        orsmatch = true;
                        switch (gm.GroupType)
                        {
                            case EffectGroup.SourceDeck:

                                switch (gm.Compare)
                                {
                                    case EffectCompare.Equal:
                                        if (gm.Group.HasDeck(source))
                                            match++;
                                        break;
                                    case EffectCompare.NotEqual:
                                        if (!gm.Group.HasDeck(source))
                                            match++;
                                        break;
                                }

                                break;
                            case EffectGroup.TargetDeck:

                                switch (gm.Compare)
                                {
                                    case EffectCompare.Equal:
                                        if (gm.Group.HasDeck(target))
                                            match++;
                                        break;
                                    case EffectCompare.NotEqual:
                                        if (!gm.Group.HasDeck(target))
                                            match++;
                                        break;
                                }

                                break;
                        }
                    }
                }
                // With no Or conditions, the And checks alone decide; with some, at least one must
                // have matched.
                return !orsmatch || (orsmatch && match > 0);
            }
            else
                return true;
        }


        /// <summary>
        /// Only the first entry that passes every check is returned, so the list order decides
        /// which effect plays when several entries fit the same event. An entry that is turned away
        /// by its game state, its group match or its event never lets a later entry stand in for
        /// it. A move passes its index, and an entry for another card index than -1 is skipped.
        /// </summary>
        private EffectEntry FindEntry(Deck source, Deck target, GameEvent gameEvent, int moveIndex = -1)
        {
            // A rejected entry is passed over with continue, and the search moves on to the next
            // entry in the list.
            foreach (EffectEntry entry in EffectEntries)
            {
                if (!entry.SourceIsSameAccepted)
                {
                    if (source == target)
                        continue;
                }
                // Compares against the live game state read from CardGameSetup.Setup at the moment
                // of the event.
                if (!CheckGameState(entry.GameState, CardGameSetup.Setup.GameState))
                    continue;
                if (!CheckMatches(source, target, entry.Matches))
                    continue;
                if (entry.Event != gameEvent)
                    continue;
                // Only applies when a move index is given. Example: moveIndex 2 accepts entries
                // with CardIndex -1 or 2 and skips CardIndex 3.
                if (moveIndex != -1 && entry.CardIndex != -1 && entry.CardIndex != moveIndex)
                    continue;
                return entry;
            }
            return null;
        }
        /// <summary>
        /// Returns true when any of the five checked flags is set in both values. For example,
        /// state Play|Deal with current Deal matches, while a state with none of these flags never
        /// matches.
        /// </summary>
        private bool CheckGameState(GameState state, GameState curr)
        {
            if ((state & GameState.Play) == GameState.Play)
            {
                if ((curr & GameState.Play) == GameState.Play)
                {
                    return true;
                }
            }
            if ((state & GameState.AutoSolve) == GameState.AutoSolve)
            {
                if ((curr & GameState.AutoSolve) == GameState.AutoSolve)
                {
                    return true;
                }
            }


            if ((state & GameState.Deal) == GameState.Deal)
            {
                if ((curr & GameState.Deal) == GameState.Deal)
                {
                    return true;
                }
            }
            if ((state & GameState.Solved) == GameState.Solved)
            {
                if ((curr & GameState.Solved) == GameState.Solved)
                {
                    return true;
                }
            }
            if ((state & GameState.Failed) == GameState.Failed)
            {
                if ((curr & GameState.Failed) == GameState.Failed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the effect index by mode and clones that GameEffect at the card or a deck. It
        /// then scales the clone by the card's x scale and starts it with DoEffect.
        /// </summary>
        private void PlayEffect(Deck source, Deck target, Card card, EffectEntry entry)
        {
            if (entry.Effects != null)
            {
                GameEffect gameEffect = null;
                if (entry.EffectMode == EffectMode.RandomPerMove)
                {
                    // RandomPerMove draws a fresh index on every play.
                    entry.EffectIndex = UnityEngine.Random.Range(0, entry.Effects.Length);
                }
                if (entry.EffectMode == EffectMode.NextPerMove)
                {
                    // NextPerMove advances before use. From index 0 with 3 effects, the plays use
                    // 1, 2, 0, 1 and so on. The value is stored on the entry, so it carries over
                    // to later events.
                    entry.EffectIndex = (entry.EffectIndex + 1) % entry.Effects.Length;

                }


                // Without a card the factor is 1, which keeps the prefab's own scale. A card with
                // local x scale 0.5 halves the effect.
                float cardScale = card != null ? card.transform.localScale.x : 1f;

                // If the chosen anchor (card, source or target) is null, or Position holds another
                // value, nothing is spawned and DoEffect is not called.
                switch (entry.Position)
                {
                    case EffectPosition.Card:
                        if (card != null)
                        {
                            // Instantiating the component clones its whole game object, which is
                            // then placed with no rotation.
                            gameEffect = Instantiate(entry.Effects[entry.EffectIndex]);
                            gameEffect.transform.SetPositionAndRotation(card.transform.position + moveZ, Quaternion.identity);
                            gameEffect.transform.localScale *= cardScale;
                        }

                        break;

                    case EffectPosition.SourceDeck:
                        if (source != null)
                        {
                            gameEffect = Instantiate(entry.Effects[entry.EffectIndex]);
                            gameEffect.transform.SetPositionAndRotation(source.transform.position + moveZ, Quaternion.identity);
                            gameEffect.transform.localScale *= cardScale;
                        }
                        break;
                    case EffectPosition.TargetDeck:
                        if (target != null)
                        {
                            gameEffect = Instantiate(entry.Effects[entry.EffectIndex]);
                            gameEffect.transform.SetPositionAndRotation(target.transform.position + moveZ, Quaternion.identity);
                            gameEffect.transform.localScale *= cardScale;
                        }
                        break;
                }
                if (gameEffect != null)
                    gameEffect.DoEffect(source, target, card);
            }
        }
    }
}
