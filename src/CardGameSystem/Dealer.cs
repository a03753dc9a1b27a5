/*
 * Creates the cards, fills the dealer's deck, shuffles it and animates the deal into the table
 * decks. FillDeck must run before DealCards. DealCards seeds the random generator, shuffles, moves
 * chosen cards if configured and picks a target for each dealt card. It asks the decks' own deal
 * rules first and then the DealerData target sequence. Every move or turn task raises taskCount
 * when queued and lowers it when done. The completion that brings it to zero scores the setup and
 * switches the game from Deal to Play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Events;

namespace CardGameSystem {
    [RequireComponent(typeof(AudioSource))]
    public class Dealer : MonoBehaviour, IDealer {

        [Header("General Properties")]
        public Card BasicCard;
        public Deck deck;
        public DeckSetup deckSetup;
        private AudioSource audioSource;

        [Header("Deal Properties")]
        public DealerData DealerData;
        [RangeWithStep(0.1f, 2f, 0.1f)]
        public float DealTaskTime = 0.5f;
        [RangeWithStep(0f, 1f, 0.01f)]
        public float DealTaskCardWaitTime = 0f;
        [RangeWithStep(0.1f, 2f, 0.1f)]
        public float DealTaskGroupWaitTime = 0.5f;
        public AnimationCurve CardScaleCurve;

        [Header("Random Properties")]
        public int ShuffleCountMin = 0;
        public int ShuffleCountMax = 0;

        [Header("Special Properties")]
        public bool RandomDeal = false;

        [Header("Find Cards On Top")]
        public bool FindCardsTopBeforeDeal = false;
        public bool FindCardsBottomBeforeDeal = false;
        public DealCard[] CardFindList;

        /// <summary>
        /// Number of queued deal tasks that have not finished. IsBusy reads it, and TaskGroupEnded
        /// ends the deal when it reaches zero.
        /// </summary>
        private int taskCount = 0;
        private int taskIndex = 0;

        private bool DemoGame = false;
        private int DemoMin = 0;
        private int DemoMax = 0;

        public int Seed {
            get;
            private set;
        }

        /// <summary>
        /// Reports busy when no Dealer exists yet, so callers wait until one has woken.
        /// </summary>
        public static bool IsBusy {
            get {
                return Instance != null ? Instance.taskCount > 0 : true;
            }
        }

        /// <summary>
        /// A seed of -1 means InitRandom will seed from the system tick count. The demo values
        /// replace the shuffle bounds when demoGame is set.
        /// </summary>
        public void FillDeck(int seed = -1, bool demoGame = false, int demoMin = 0, int demoMax = 0) {

            Seed = seed;
            DemoGame = demoGame;
            DemoMin = demoMin;
            DemoMax = demoMax;


            // Create new cards.
            CreateCards();

            // Add cards to the deck.
            // deck is a reference to our current deck.
            deck.InsertCards(0, CardManager.GetCards(), false);

            // Default settings..
            foreach (var card in deck.CardList) {
                // Every card is reset to sit unscaled, unrotated and visible at the deck's
                // position before the deck lays them out.
                card.CurrDeck = deck;
                card.FromDeck = null;
                card.SelectScale = 0f;
                card.WorldPosition = deck.LocalPosition;
                card.LocalPosition = Vector2.zero;
                card.WorldRotation = 0f;
                card.LocalRotation = 0f;
                card.LocalScale = Vector3.one;
                card.ShadowDraw = true;
                card.Draw = true;
                card.UpdateTransform();
            }
            deck.ResetShape();

            // Updating the deck and then every card with the current frame time makes the filled
            // deck appear at once.
            deck.UpdateState(Time.deltaTime);

            // Draw cards
            CardManager.UpdateCards(Time.deltaTime);
        }

        public void CreateCards() {
            // Existing cards are deleted first, so calling this twice does not duplicate the pack.
            // Each card set adds ranks RankBegan through RankEnded inclusive.
            CardManager.DeleteCards();
            foreach (var set in deckSetup.cardSets) {
                AddCards(set.Suit, set.RankBegan, set.RankEnded);
            }
        }

        /// <summary>
        /// The seed actually used is stored in GameStateManager, including the tick-count case.
        /// Seeding again with that value reproduces the same shuffle.
        /// </summary>
        public void InitRandom() {
            if (Seed == -1) {
                GameStateManager.Instance.Seed = System.Environment.TickCount;
                UnityEngine.Random.InitState(GameStateManager.Instance.Seed);
            } else {
                GameStateManager.Instance.Seed = Seed;
                UnityEngine.Random.InitState(Seed);
            }
        }

        /// <summary>
        /// Returns how many times the id has been seen so far, then counts this call. The first
        /// call for an id returns 0 and stores 1; the second returns 1.
        /// </summary>
        public int TargetDeckIndex(Dictionary<int, int> decks, int id) {
            int index = 0;
            if (decks.ContainsKey(id)) {
                index = decks[id];
                decks[id] = index + 1;
            } else {
                decks.Add(id, 1);
            }
            return index;
        }

        /// <summary>
        /// Every deck's rules object is reset before dealing, so each deal starts its own counting.
        /// </summary>
        public IDeckDealRules[] GetDeckDealRules() {
            var rules = new List<IDeckDealRules>();

            foreach (var deck in DeckManager.GetDecks()) {

                var d = deck.GetComponent<IDeckDealRules>();

                if (d != null) {
                    d.Reset();
                    rules.Add(d);
                }
            }

            return rules.ToArray();
        }

        /// <summary>
        /// The first rule that accepts the card at this deal index wins, so the order DeckManager
        /// returns decks in sets priority. Returns null for a null rule array or card.
        /// </summary>
        public IDeckDealRules GetDeckWithDeckDealRules(IDeckDealRules[] rules, int index, Card card) {
            if (rules != null && card != null) {
                foreach (var r in rules) {
                    if (r.IsTargetForCard(index, card) == true) {
                        return r;
                    }
                }
            }
            return null;
        }

        [Serializable]
        public class DealCard {
            public int Rank;
            public Suit Suit;
        }

        public void DealCards() {

            // The sound index restarts at zero for each deal.
            taskIndex = 0;

            CardGameSetup.CallDealBegan();

            InitRandom();

            if (DemoGame == true) {
                Shuffle(DemoMin, DemoMax);
            } else {
                Shuffle(ShuffleCountMin, ShuffleCountMax);
            }


            // The listed cards are first all looked up and then moved, so each GetCard search runs
            // on the unaltered deck. Each card is removed and put back through InsertCard in list
            // order.
            if (FindCardsTopBeforeDeal == true) {
                List<Card> cardList = new List<Card>();
                foreach (var c in CardFindList) {
                    cardList.Add(deck.GetCard(c.Rank, c.Suit));
                }
                foreach (var c in cardList) {
                    deck.RemoveCard(c);
                    deck.InsertCard(c);
                }
            }

            // The listed cards are taken out and inserted together at index 0, keeping the order
            // of CardFindList.
            if (FindCardsBottomBeforeDeal == true) {
                List<Card> cardList = new List<Card>();
                foreach (var c in CardFindList) {
                    cardList.Add(deck.GetCard(c.Rank, c.Suit));
                }
                foreach (var c in cardList) {
                    deck.RemoveCard(c);
                }
                deck.InsertCards(0, cardList.ToArray(), false);
            }

            deck.ResetShape();

            CardGameSetup.CallDeckShuffled(deck);

            var deckDealRules = GetDeckDealRules();

            CardGameSetup.Setup.GameState = GameState.Deal;

            var cardCount = DealerData.DealCount;
            var cardIndex = 0;
            var group = 0;

            CardTaskMove task = null;



            DealerTarget finalTarget = null;

            // DealCount cards are taken from the top by index. Decks with their own deal rules
            // take priority, and the DealerData sequence handles the rest. A card with no target
            // stays in the deck and queues no task.
            for (int j = 0; j < cardCount; j++) {

                var card = deck.FromTop(j);
                var opened = false;

                Deck targetDeck = null;

                var customDeckTarget = this.GetDeckWithDeckDealRules(deckDealRules, j, card);
                if (customDeckTarget != null) {

                    targetDeck = customDeckTarget.GetDeck();
                    opened = customDeckTarget.IsOpened();
                } else {

                    finalTarget = DealerData.GetNextTarget(finalTarget);

                    if (finalTarget != null) {

                        opened = finalTarget.Opened;
                        targetDeck = DeckManager.GetDeckWithName(finalTarget.DeckName);

                        // The in-group index restarts whenever the sequence enters a new group, so
                        // each group's cards are staggered from the group's own start time.
                        if (finalTarget.group != group) {
                            group = finalTarget.group;
                            cardIndex = 0;
                        }
                    }
                }



                if (targetDeck != null) {
                    TaskGroupBegan();
                    // Selection scaling is paused while the card travels and restored in the
                    // completion callback.
                    card.DoUpdateSelectScale = false;
                    task = new CardTaskMove(cardIndex * DealTaskCardWaitTime + DealTaskGroupWaitTime * group, DealTaskTime, (rtask) => {
                        card.DoUpdateSelectScale = true;
                        TaskGroupEnded();
                    });
                    task.ScaleCurve = CardScaleCurve;
                    task.Setup(card, deck, targetDeck);
                    TaskManager.Instance.AddTask(task);

                    if (opened == true) {
                        TaskGroupBegan();
                        // The turn starts 0.2 seconds before the move ends and lasts 0.2, so it
                        // finishes together with the move. For example, a wait of 0.6 and a time
                        // of 0.5 give a turn from 0.9 to 1.1.
                        var ttask = new CardTaskTurn(task.WaitTime + task.TaskTime - 0.2f, 0.2f, (rtask) => {
                            TaskGroupEnded();
                        });
                        ttask.Setup(card, CardTurnDirection.Right, false);
                        ttask.TargetDeck = targetDeck;
                        TaskManager.Instance.AddTask(ttask);


                    }

                    cardIndex++;
                }
            }
        }

        /// <summary>
        /// Creates one face-down, hidden card per rank from min to max inclusive at the deck's
        /// position and rotation. Nothing is created when BasicCard is unset.
        /// </summary>
        public void AddCards(Suit suit, int min, int max) {
            // Check the given object.
            if (BasicCard != null) {

                // Create the cards.
                for (int i = min; i <= max; i++) {
                    var card = Instantiate(BasicCard);
                    card.transform.SetPositionAndRotation(deck.transform.position, deck.transform.rotation);
                    card.Suit = suit;
                    card.Rank = i;
                    card.State = CardTurnState.Close;
                    card.Draw = false;
                    card.UpdateTransform();
                    card.UpdateCollider();
                    card.ShadowDraw = false;

                    CardManager.Add(card);
                }
            }
        }

        private void SwapCards(Card[] cards, int a, int b) {

            // Out-of-range indices are clamped to the array ends, so an index equal to the length
            // acts as the last card. Equal indices leave the array unchanged.
            a = Mathf.Clamp(a, 0, cards.Length - 1);
            b = Mathf.Clamp(b, 0, cards.Length - 1);


            if (a != b) {
                var tmp = cards[a];
                cards[a] = cards[b];
                cards[b] = tmp;
            }
        }

        public void SwapCardGroups(int count) {
            for (int i = 0; i < count; i++) {
                // Takes between a fifth and a half of the deck from index 0, since the divisor is
                // 2 to 5. For example, 52 cards divided by 4 gives 13.
                var c = deck.Count / UnityEngine.Random.Range(2, 6);
                var rangeList = deck.CardList.GetRange(0, c);

                deck.CardList.RemoveRange(0, c);

                // The removed cards are spread back in with gaps of 0 to 2 positions, starting at
                // position 0, 1 or 2. Once the position passes the end, the rest are appended.
                var j = UnityEngine.Random.Range(0, 3);
                foreach (var l in rangeList) {
                    if (j < deck.CardList.Count) {
                        deck.CardList.Insert(j, l);
                    } else {
                        deck.CardList.Add(l);
                    }
                    j += UnityEngine.Random.Range(0, 3);
                }
            }
        }

        public void MoveCards(int count, bool top) {

            for (int i = 0; i < count; i++) {
                // Takes the last card when top is set, otherwise the first, and reinserts it at a
                // random index. Range excludes the count, so it never lands at the very end.
                var a = deck.CardList[top ? deck.CardList.Count - 1 : 0];
                deck.CardList.Remove(a);
                deck.CardList.Insert(UnityEngine.Random.Range(0, deck.CardList.Count), a);
            }
        }

        public void Shuffle(int min, int max) {

            if (max > 0) {
                // The integer Random.Range excludes max, so a range of 0 to 10 gives 0 to 9 swaps.
                int shuffleCount = UnityEngine.Random.Range(min, max);

                SwapCardGroups(UnityEngine.Random.Range(min, max));
                MoveCards(UnityEngine.Random.Range(min, max), true);
                MoveCards(UnityEngine.Random.Range(min, max), false);

                var cards = deck.CardList.ToArray();

                // Swap edges.
                for (int i = 0; i < cards.Length / 2; i += 2) {
                    var a = i;
                    var b = cards.Length - i;
                    SwapCards(cards, a, b);
                }

                // Random sort.
                for (int i = 0; i < shuffleCount; i++) {
                    var a = UnityEngine.Random.Range(0, cards.Length);
                    var b = UnityEngine.Random.Range(0, cards.Length);

                    SwapCards(cards, a, b);
                }

                // The shuffled array replaces the deck's list in one step.
                deck.CardList.Clear();
                deck.CardList.AddRange(cards);
            }
        }

        public static Dealer Instance { get; private set; }

        private void Awake() {
            // The last Dealer to wake becomes the static instance used by IsBusy.
            Instance = this;
            DeckManager.RegisterDealer(this);

            audioSource = GetComponent<AudioSource>();
        }

        private void TaskGroupBegan() {
            taskCount++;
        }

        private void TaskGroupEnded() {
            // Each completion plays the deal sound, unless it is already playing.
            taskCount--;
            SoundPlay(taskIndex++);

            // Only the final completion finishes the deal: scores are set up, the gamer service is
            // told that play started, the state becomes Play, and the deal-ended and game-began
            // events fire in that order.
            if (taskCount == 0) {
                GameStateManager.Instance.SetupScores();
                EldeTo.Gamer.GamerService.PlayGame();

                CardGameSetup.Setup.GameState = GameState.Play;
                CardGameSetup.CallDealEnded();
                CardGameSetup.CallGameBegan();
            }
        }

        private void SoundPlay(int index) {
            if (audioSource.isPlaying == false) {
                audioSource.Play();
            }

        }

        [Serializable]
        public class DealTarget {
            public Deck TargetDeck;
            public bool Opened;
        }

        [Serializable]
        public class DealTask {
            public List<DealTarget> Targets = new List<DealTarget>();

        }
    }
}
