/*
 * Plays audio clips in response to the static card-game events raised by CardGameSetup, choosing
 * each clip from an inspector-edited list of SoundEntry records. Every handler asks FindEntry for
 * the first entry whose event, game-state flags, deck-group matches, same-deck rule and card index
 * all fit. The handler then applies its own undo and index checks and plays the clip as a one-shot
 * on the attached AudioSource. Awake must run before any lookup so each GroupMatch gets its Group
 * from its scene object name. The deal sound is the one looped clip: it starts when a deal begins
 * and stops when the deal ends.
 */
using System;
using UnityEngine;

namespace CardGameSystem {
    [UnityEngine.RequireComponent (typeof (UnityEngine.AudioSource))] 
    public class GameSoundManager : UnityEngine.MonoBehaviour {
        /// <summary>
        /// Event kinds an entry can react to; there is no deal-ended value because the end of a
        /// deal only stops the looping deal clip.
        /// </summary>
        [Serializable]
        public enum GameEvent {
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
        /// Alternative deck-turn clip, used when the turned card total is at most CardCount; see
        /// FindBest.
        /// </summary>
        [Serializable]
        public class DeckTurnSound {
            public UnityEngine.AudioClip Sound;
            public int CardCount;
        }
        
        /// <summary>
        /// One inspector row mapping an event, under state and deck-group filters, to a clip; its
        /// place in SoundEntries matters because lookups stop at the first fit.
        /// </summary>
        [Serializable]
        public class SoundEntry {
            /// <summary>
            /// When false, the entry is skipped for events whose source and target are the same
            /// deck.
            /// </summary>
            public bool SourceIsSameAccepted;
            /// <summary>
            /// -1 accepts any position; otherwise the move index must equal it, or for a failed
            /// move the target deck's count.
            /// </summary>
            public int CardIndex;
            public GameSoundManager.GameEvent Event;
            /// <summary>
            /// When false, the entry stays silent for undo-driven moves and turns, yet it is still
            /// the entry selected, so later entries are not tried.
            /// </summary>
            public bool UndoAccepted;

            /// <summary>
            /// Flag set; the entry fits when it shares any of Play, AutoSolve, Deal, Solved or
            /// Failed with the current setup state.
            /// </summary>
            [UnityEngine.SerializeField()]
            public GameState GameState;
            /// <summary>
            /// Deck-group filters tested by CheckMatches; each Group is filled in by Awake from
            /// GroupName.
            /// </summary>
            public GroupMatch[] Matches;
            public UnityEngine.AudioClip Sound;
            
            /// <summary>
            /// Scanned in array order by FindBest, so it works as a tiered lookup only when sorted
            /// by rising CardCount.
            /// </summary>
            [UnityEngine.SerializeField()]
            public GameSoundManager.DeckTurnSound[] TurnSounds;
            
            /// <summary>
            /// Returns the first item whose CardCount is at least count, or null when none is or
            /// the array is null. Example: CardCounts 5 and 20 with count 12 skip 5 and return 20;
            /// count 30 returns null, and the caller falls back to Sound.
            /// </summary>
            public GameSoundManager.DeckTurnSound FindBest(int count) {
                if (this.TurnSounds != null) {
                    for (int i = 0; i < this.TurnSounds.Length; i = (i + 1)) {
                            if (count <= this.TurnSounds[i].CardCount) {
                                return this.TurnSounds[i];
                            }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Set once in Awake; RequireComponent keeps an AudioSource on this object.
        /// </summary>
        private UnityEngine.AudioSource audioSource;

        /// <summary>
        /// Read by both FindEntry overloads and walked once by Awake to resolve groups.
        /// </summary>
        [UnityEngine.SerializeField()]
        public System.Collections.Generic.List<GameSoundManager.SoundEntry> SoundEntries = new System.Collections.Generic.List<GameSoundManager.SoundEntry>();

        /// <summary>
        /// The events are static, so without the matching removals in OnDisable they would keep
        /// calling this manager after it is disabled or destroyed.
        /// </summary>
        private void OnEnable() {
            CardGameSetup.OnCardTurnBegan += new OnCardTurnBegan(this.GameManager_OnCardTurnBegan);
            CardGameSetup.OnCardPickFailed += new OnCardPickFailed(this.GameManager_OnCardPickFailed);
            CardGameSetup.OnDeckFailed += new OnDeckFailed(this.GameManager_OnDeckFailed);
            CardGameSetup.OnDeckTurnBegan += new OnDeckTurnBegan(this.GameManager_OnDeckTurnBegan);
            CardGameSetup.OnDeckTurnEnded += new OnDeckTurnEnded(this.GameManager_OnDeckTurnEnded);
            CardGameSetup.OnCardMoveBegan += new OnCardMoveBegan(this.GameManager_OnCardMoveBegan);
            CardGameSetup.OnCardMoveEnded += new OnCardMoveEnded(this.GameManager_OnCardMoveEnded);
            CardGameSetup.OnDealBegan += new OnDealBegan(this.GameManager_OnDealBegan);
            CardGameSetup.OnDealEnded += new OnDealEnded(this.GameManager_OnDealEnded);
            CardGameSetup.OnCardMoveFailed += new OnCardMoveFailed(this.GameManager_OnCardMoveFailed);
        }

        /// <summary>
        /// A new delegate over the same method and instance compares equal to the one added, so
        /// each earlier subscription is found and removed.
        /// </summary>
        private void OnDisable() {
            CardGameSetup.OnCardTurnBegan -= new OnCardTurnBegan(this.GameManager_OnCardTurnBegan);
            CardGameSetup.OnCardPickFailed -= new OnCardPickFailed(this.GameManager_OnCardPickFailed);
            CardGameSetup.OnDeckFailed -= new OnDeckFailed(this.GameManager_OnDeckFailed);
            CardGameSetup.OnDeckTurnBegan -= new OnDeckTurnBegan(this.GameManager_OnDeckTurnBegan);
            CardGameSetup.OnDeckTurnEnded -= new OnDeckTurnEnded(this.GameManager_OnDeckTurnEnded);
            CardGameSetup.OnCardMoveBegan -= new OnCardMoveBegan(this.GameManager_OnCardMoveBegan);
            CardGameSetup.OnCardMoveEnded -= new OnCardMoveEnded(this.GameManager_OnCardMoveEnded);
            CardGameSetup.OnDealBegan -= new OnDealBegan(this.GameManager_OnDealBegan);
            CardGameSetup.OnDealEnded -= new OnDealEnded(this.GameManager_OnDealEnded);
            CardGameSetup.OnCardMoveFailed -= new OnCardMoveFailed(this.GameManager_OnCardMoveFailed);
        }

        /// <summary>
        /// GameObject.Find returns only active objects; a name with no active object leaves Group
        /// unchanged, and CheckMatches then skips that match.
        /// </summary>
        private void Awake() {
            this.audioSource = this.GetComponent<UnityEngine.AudioSource>();
            foreach(var soundEntry in SoundEntries) {
                foreach(var match in soundEntry.Matches) {
                    var go = UnityEngine.GameObject.Find(match.GroupName);
                    if(go != null) {
                        match.Group = go.GetComponent<DeckGroup>();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the source loops, which only OnDealBegan turns on, so with no deal clip
        /// playing this does nothing.
        /// </summary>
        private void GameManager_OnDealEnded() {
            if (this.audioSource.loop) {
                this.audioSource.Stop();
                this.audioSource.loop = false;
            }
        }


        /// <summary>
        /// Uses the deck-free FindEntry overload, since a deal has no source or target deck; only
        /// state and event are checked.
        /// </summary>
        private void GameManager_OnDealBegan() {
            var entry = this.FindEntry(GameEvent.DealBegan);
            if (entry != null) {
                // Loops the deal clip until the deal ends.
                this.audioSource.clip = entry.Sound;
                this.audioSource.loop = true;
                this.audioSource.Play();
            }
        }


        /// <summary>
        /// The card's current deck is the source and the refusing deck the target. FindEntry gets
        /// no move index here, so CardIndex is tested only afterwards, against the target's count:
        /// CardIndex 3 plays when the target holds 3 cards. An earlier fitting entry with another
        /// index therefore silences the event instead of giving way to a later one.
        /// </summary>
        private void GameManager_OnCardMoveFailed(Card card, Deck deck) {
            var entry = this.FindEntry(card.CurrDeck, deck, GameEvent.CardMoveFailed);
            if ((entry != null) && (entry.Sound != null)) {
                int count = deck.Count;
                if ((entry.CardIndex == -1) || (entry.CardIndex == count)) {
                    this.audioSource.PlayOneShot(entry.Sound);
                }
            }
        }


        private void GameManager_OnCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo) {
            // Passing moveIndex lets FindEntry skip entries set for other positions.
            var entry = this.FindEntry(source, target, GameEvent.CardMoveEnded, moveIndex);
            if ((entry != null) && (entry.Sound != null)) {
                // Plays for normal moves, and for undone ones only when the entry accepts undo.
                if (((!IsUndo) || ((IsUndo) && (entry.UndoAccepted)))) {
                    // When moveIndex is -1, FindEntry does not filter by index, so an entry with a
                    // set CardIndex can be chosen and is then muted here.
                    if ((entry.CardIndex == -1) || (entry.CardIndex == moveIndex)) {
                        this.audioSource.PlayOneShot(entry.Sound);
                    }
                }
            }
        }


        /// <summary>
        /// Same selection and checks as the move-ended handler, tied to the start of the move.
        /// </summary>
        private void GameManager_OnCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo) {
            var entry = this.FindEntry(source, target, GameEvent.CardMoveBegan, moveIndex);
            if ((entry != null) && (entry.Sound != null)) {
                if (((!IsUndo) || ((IsUndo) && (entry.UndoAccepted)))) {
                    if ((entry.CardIndex == -1) || (entry.CardIndex == moveIndex)) {
                        this.audioSource.PlayOneShot(entry.Sound);
                    }
                }
            }
        }


        private void GameManager_OnCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo) {
            // A card turn involves one deck, passed as target with a null source; the direction
            // and card do not affect the choice.
            var entry = this.FindEntry(null, deck, GameEvent.CardTurnBegan);
            if ((entry != null) && (entry.Sound != null)) {
                if (((!IsUndo) || ((IsUndo) && (entry.UndoAccepted)))) {
                    this.audioSource.PlayOneShot(entry.Sound);
                }
            }
        }


        private void GameManager_OnCardPickFailed(Deck deck, Card card) {
            // Same lookup as a card turn, with no undo or index filter.
            var entry = this.FindEntry(null, deck, GameEvent.CardPickFailed);
            if ((entry != null) && (entry.Sound != null)) {
                this.audioSource.PlayOneShot(entry.Sound);
            }
        }


        private void GameManager_OnDeckFailed(Deck deck) {
            // Deck-level failure, looked up with a null source and the deck as target.
            var entry = this.FindEntry(null, deck, GameEvent.DeckFailed);
            if ((entry != null) && (entry.Sound != null)) {
                this.audioSource.PlayOneShot(entry.Sound);
            }
        }


        private void GameManager_OnDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo) {
            // Counts the cards in both decks together: 10 in source and 14 in target give 24,
            // which FindBest matches against the tiers.
            int count = (source.Count + target.Count);
            var entry = this.FindEntry(source, target, GameEvent.DeckTurnBegan);
            // Sound must be set even when a tier clip is meant to play, since it gates the whole
            // block.
            if ((entry != null) && (entry.Sound != null)) {
                if (((!IsUndo) || ((IsUndo) && (entry.UndoAccepted)))) {
                    var turnSound = entry.FindBest(count);
                    if (turnSound != null) {
                        this.audioSource.PlayOneShot(turnSound.Sound);
                    } else {
                        this.audioSource.PlayOneShot(entry.Sound);
                    }
                }
            }
        }


        private void GameManager_OnDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo) {
            // Plays only the entry's own clip; TurnSounds tiers apply to the start of a deck turn.
            var entry = this.FindEntry(source, target, GameEvent.DeckTurnEnded);
            if ((entry != null) && (entry.Sound != null)) {
                if (((!IsUndo) || ((IsUndo) && (entry.UndoAccepted)))) {
                    this.audioSource.PlayOneShot(entry.Sound);
                }
            }
        }

        /// <summary>
        /// True when state and curr share at least one of the five listed flags; other bits are
        /// ignored. Example: an entry set to Play|Deal fits while the game is in Deal, and one set
        /// to Solved does not fit during Play.
        /// </summary>
        private bool CheckGameState(GameState state, GameState curr) {
            if ((((state & GameState.Play) == GameState.Play) && ((curr & GameState.Play) == GameState.Play))) {
                return true;
            }
            if ((((state & GameState.AutoSolve) == GameState.AutoSolve) && ((curr & GameState.AutoSolve) == GameState.AutoSolve))) {
                return true;
            }
            if ((((state & GameState.Deal) == GameState.Deal) && ((curr & GameState.Deal) == GameState.Deal))) {
                return true;
            }
            if ((((state & GameState.Solved) == GameState.Solved) && ((curr & GameState.Solved) == GameState.Solved))) {
                return true;
            }
            if ((((state & GameState.Failed) == GameState.Failed) && ((curr & GameState.Failed) == GameState.Failed))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// And matches must each hold, and the first failing one rejects at once. Matches of any
        /// other type are pooled, and when any exist, at least one must hold. Matches with no
        /// resolved Group, and group types or comparisons not listed, are skipped. Example: non-And
        /// rules for target in group A and target in group B pass when the target is in either
        /// group.
        /// </summary>
        private bool CheckMatches(Deck source, Deck target, GroupMatch[] matches) {
            int count = 0;
            // Records whether any pooled match was seen, so a list of only And matches passes
            // without a count.
            bool checked_exist = false;
            if (matches != null) {
                foreach (var match in matches) {
                        if ((match != null) && (match.Group != null)) {
                            if (match.MatchType == GroupMatchType.And) {
                                switch (match.GroupType) {
                                    case EffectGroup.SourceDeck:
                                        switch (match.Compare) {
                                            case EffectCompare.Equal:
                                                if (!match.Group.HasDeck(source)) {
                                                    return false;
                                                }
                                                break;
                                            case EffectCompare.NotEqual:
                                                if (match.Group.HasDeck(source)) {
                                                    return false;
                                                }
                                                break;
                                        }
                                        break;
                                    case EffectGroup.TargetDeck:
                                        switch (match.Compare) {
                                            case EffectCompare.Equal:
                                                if (!match.Group.HasDeck(target)) {
                                                    return false;
                                                }
                                                break;
                                            case EffectCompare.NotEqual:
                                                if (match.Group.HasDeck(target)) {
                                                    return false;
                                                }
                                                break;
                                        }
                                        break;
                                }
                            } else {
                                checked_exist = true;
                                switch (match.GroupType) {
                                    case EffectGroup.SourceDeck:
                                        switch (match.Compare) {
                                            case EffectCompare.Equal:
                                                if (match.Group.HasDeck(source)) {
                                                    count = (count + 1);
                                                }
                                                break;
                                            case EffectCompare.NotEqual:
                                                if (!match.Group.HasDeck(source)) {
                                                    count = (count + 1);
                                                }
                                                break;
                                        }
                                        break;
                                    case EffectGroup.TargetDeck:
                                        switch (match.Compare) {
                                            case EffectCompare.Equal:
                                                if (match.Group.HasDeck(target)) {
                                                    count = (count + 1);
                                                }
                                                break;
                                            case EffectCompare.NotEqual:
                                                if (!match.Group.HasDeck(target)) {
                                                    count = (count + 1);
                                                }
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                }
                // True with no pooled matches; otherwise at least one pooled match must have
                // counted.
                return ((!checked_exist) || ((checked_exist) && (count > 0)));
            }
            // A null Matches array means no deck filter.
            return true;
        }

        /// <summary>
        /// Returns the first entry in list order that passes every filter, so an earlier, broader
        /// entry hides later, narrower ones for the same event. A move passes its index, and an entry
        /// for another card index than -1 is skipped.
        /// </summary>
        private GameSoundManager.SoundEntry FindEntry(Deck source, Deck target, GameEvent gameEvent, int moveIndex = -1) {
            foreach (var soundEntry in this.SoundEntries)
            {
                // A null source never equals a real target deck, so single-deck events pass this
                // test.
                if ((!soundEntry.SourceIsSameAccepted) && (source == target)) {
                    continue;
                }
                // Reads the live setup state on every lookup, so the same event can select
                // different entries as the game moves from dealing to play.
                if (!this.CheckGameState(soundEntry.GameState, CardGameSetup.Setup.GameState)) {
                    continue;
                }
                if (!this.CheckMatches(source, target, soundEntry.Matches)) {
                    continue;
                }
                if (soundEntry.Event != gameEvent) {
                    continue;
                }
                if ((moveIndex != -1) && (soundEntry.CardIndex != -1) && (soundEntry.CardIndex != moveIndex)) {
                    continue;
                }
                return soundEntry;
            }
            return null;
        }

        /// <summary>
        /// Skips null entries, and finds nothing while no setup exists; otherwise it checks only
        /// state and event.
        /// </summary>
        private GameSoundManager.SoundEntry FindEntry(GameEvent gameEvent) {
            foreach (var soundEntry in this.SoundEntries)
            {
                if ((soundEntry == null) || (CardGameSetup.Setup == null)) {
                    continue;
                }
                if (!this.CheckGameState(soundEntry.GameState, CardGameSetup.Setup.GameState)) {
                    continue;
                }
                if (soundEntry.Event != gameEvent) {
                    continue;
                }
                return soundEntry;
            }
            return null;
        }
    }
}
