/*
 * Creates, shuffles and deals the five-card poker hand as queued move and turn tasks. It counts
 * outstanding tasks so each phase reports once, when its last animation ends. DealCards shuffles
 * the dealer deck and sends five cards to targetDecks. CollectUnholdCards brings back the cards
 * whose target deck is not held and reports how many. DealMore refills each emptied target deck
 * from the dealer deck. Every moved card gets a move task plus a turn task timed to end with the
 * move, and each phase has its own counter that invokes the caller's callback when it reaches
 * zero.
 */
using ZalveTia;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    public class PokerDealer : MonoBehaviour, IDealer
    {
        [Header("General Properties")]
        public Card BasicCard;
        public Deck deck;
        public DeckSetup deckSetup;
        [Header("Deal Properties")]
        [RangeWithStep(0.1f, 2f, 0.1f)]
        public float DealTaskTime = 0.5f;
        [RangeWithStep(0f, 1f, 0.01f)]
        public float DealTaskCardWaitTime;
        [RangeWithStep(0.1f, 2f, 0.1f)]
        public float DealTaskGroupWaitTime = 0.5f;
        public AnimationCurve CardScaleCurve;
        [Header("Random Properties")]
        public int ShuffleCountMin;
        public int ShuffleCountMax;
        [Header("Decks")]
        public Deck[] targetDecks;
        public static PokerDealer Instance { get; private set; }
        public int Seed { get; private set; }
        /// <summary>
        /// True when no instance exists, or while deal tasks are still counted.
        /// </summary>
        public static bool IsBusy { get { return (Instance != null) ? Instance.taskCount > 0 : true; } }
        private AudioSource audioSource;
        /// <summary>
        /// Deal tasks still running. There are two per card, so a full deal starts at 10.
        /// </summary>
        private int taskCount;
        private int taskIndex;
        /// <summary>
        /// Counts of pending tasks for DealMore and for CollectUnholdCards.
        /// </summary>
        private int moreCards;
        private int collectedCards;
        /// <summary>
        /// Number of cards returned by the current collect, passed to its callback.
        /// </summary>
        private int collectedCardsCount;

        private void IncTask()
        {
            taskCount++;
        }

        private void DelTask(Action callback)
        {
            taskCount--;
            SoundPlay(taskIndex++);
            // When the last deal task finishes, scores are set up and the game enters Play. The
            // caller's callback then runs, followed by the deal-ended and game-began events, in
            // that order.
            if (taskCount == 0)
            {
                GameStateManager.Instance.SetupScores();
                EldeTo.Gamer.GamerService.PlayGame();
                CardGameSetup.Setup.GameState = GameState.Play;
                if (callback != null)
                {
                    callback();
                }
                CardGameSetup.CallDealEnded();
                CardGameSetup.CallGameBegan();
            }
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
            audioSource = GetComponent<AudioSource>();
        }
        private void SoundPlay(int index)
        {
            // Starts the clip only if it is not already playing, so overlapping task completions
            // do not restart it.
            if (!audioSource.isPlaying)
                audioSource.Play();
        }

        public void FillDeck(int seed = -1)
        {
            // DealCards reads this seed through InitRandom: −1 means seed from the tick count,
            // while any other value repeats the same shuffle.
            Seed = seed;
            CreateCards();
            // Every card CardManager holds goes into the dealer deck. Each card's deck links,
            // scale, position and rotation are then reset so it sits on that deck.
            deck.InsertCards(0, CardManager.GetCards(), false);
            foreach (Card card in deck.CardList)
            {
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
            deck.UpdateState(Time.deltaTime);
            CardManager.UpdateCards(Time.deltaTime);
        }

        public void CreateCards()
        {
            // Existing cards are deleted first, so repeated calls do not duplicate the pack.
            CardManager.DeleteCards();
            foreach (CardSet cardSet in deckSetup.cardSets)
            {
                AddCards(cardSet.Suit, cardSet.RankBegan, cardSet.RankEnded);

            }
        }

        public void InitRandom()
        {
            // The seed actually used is stored in GameStateManager, so a tick-count seed can be
            // read back afterwards.
            if (Seed == -1)
            {
                GameStateManager.Instance.Seed = Environment.TickCount;
                UnityEngine.Random.InitState(GameStateManager.Instance.Seed);
            }
            else
            {
                GameStateManager.Instance.Seed = Seed;
                UnityEngine.Random.InitState(Seed);
            }
        }

        /// <summary>
        /// Returns how many times id was seen before and bumps the count. For example, three calls
        /// with id 3 return 0, 1, 2, and the dictionary ends with 3 → 3.
        /// </summary>
        public int TargetDeckIndex(Dictionary<int, int> decks, int id)
        {
            int result = 0;
            if (decks.ContainsKey(id))
            {
                result = decks[id];
                decks[id] = result + 1;
            }
            else
            {
                decks.Add(id, 1);
            }
            return result;
        }

        private void DelMore(Action callback)
        {
            // Each refilled card adds two tasks, so with three empty decks the callback runs on
            // the sixth completion.
            moreCards--;
            if ((moreCards == 0) && (callback != null))
            {
                callback();
            }
        }

        public void DealMore(Action callback)
        {
            // index counts the cards taken so far, so the n-th empty deck gets the n-th card from
            // the top. The start delay, however, follows the deck's position.
            int index = 0;
            for (int deckIndex = 0; deckIndex < 5; deckIndex++)
            {
                Deck targetDeck = targetDecks[deckIndex];
                // Only emptied decks are refilled. If none is empty, no task is queued and
                // callback is never called, which is why Click only calls this after cards came
                // back.
                if (targetDeck.Count == 0)
                {
                    Card card = deck.FromTop(index++);
                    card.DoUpdateSelectScale = false;
                    moreCards++;
                    CardTaskMove task = new CardTaskMove(deckIndex * DealTaskCardWaitTime, DealTaskTime, rt => {
                        card.DoUpdateSelectScale = true;
                        DelMore(callback);
                    });
                    task.ScaleCurve = CardScaleCurve;
                    task.Setup(card, deck, targetDeck);
                    TaskManager.Instance.AddTask(task);

                    moreCards++;
                    // The 0.2-second flip starts 0.2 seconds before the move ends, so both finish
                    // together. For example, a move with wait 0.2 and time 0.5 ends at 0.7, and
                    // its turn runs from 0.5 to 0.7.
                    CardTaskTurn turn = new CardTaskTurn(task.WaitTime + task.TaskTime - 0.2f, 0.2f, delegate(Task tt) {
                        DelMore(callback);
                    });
                    turn.Setup(card, CardTurnDirection.Right, false);
                    turn.TargetDeck = targetDeck;
                    TaskManager.Instance.AddTask(turn);
                }
            }
        }

        private void DelCollected(Action<int> callback)
        {
            collectedCards--;
            if ((collectedCards == 0) && (callback != null))
            {
                callback(collectedCardsCount);
            }
        }

        public void CollectUnholdCards(Action<int> callback)
        {
            // collectedCardsCount is reset for each collect, but collectedCards is not, because it
            // must fall back to zero through DelCollected.
            collectedCardsCount = 0;
            for (int deckIndex = 0; deckIndex < 5; deckIndex++)
            {
                Deck targetDeck = targetDecks[deckIndex];
                if (!targetDeck.Picked)
                {
                    Card card = targetDeck.TopCard();
                    if (card != null)
                    {
                        card.DoUpdateSelectScale = false;
                        collectedCards++;
                        // The delay uses the number of cards collected so far, so returned cards
                        // leave one after another with no gap left by held decks.
                        CardTaskMove task = new CardTaskMove(collectedCardsCount * DealTaskCardWaitTime, DealTaskTime, rt => {
                            card.DoUpdateSelectScale = true;
                            DelCollected(callback);
                        });
                        task.ScaleCurve = CardScaleCurve;
                        task.Setup(card, targetDeck, deck);
                        TaskManager.Instance.AddTask(task);

                        collectedCards++;
                        CardTaskTurn turn = new CardTaskTurn(task.WaitTime + task.TaskTime - 0.2f, 0.2f, delegate(Task tt) {
                            DelCollected(callback);
                        });
                        turn.Setup(card, CardTurnDirection.Right, false);
                        turn.TargetDeck = targetDeck;
                        TaskManager.Instance.AddTask(turn);
                        collectedCardsCount++;
                    }
                }
            }
            // When every deck is held, or every deck is empty, nothing is queued and the callback
            // runs at once with 0.
            if ((collectedCardsCount == 0) && (callback != null))
            {
                callback(0);
            }
        }

        public void DealCards(Action callback)
        {
            // The random state is seeded before shuffling, so a fixed Seed reproduces the same
            // deal.
            taskIndex = 0;
            CardGameSetup.CallDealBegan();
            InitRandom();
            Shuffle(ShuffleCountMin, ShuffleCountMax);
            deck.ResetShape();
            CardGameSetup.Setup.GameState = GameState.Deal;
            int index = 0;
            for (int deckIndex = 0; deckIndex < 5; deckIndex++)
            {
                Deck targetDeck = targetDecks[deckIndex];
                // Deals the top five cards after the shuffle, one to each target deck, staggered
                // by the deck's position.
                Card card = deck.FromTop(index++);
                card.DoUpdateSelectScale = false;
                IncTask();
                CardTaskMove task = new CardTaskMove(deckIndex * DealTaskCardWaitTime, DealTaskTime, rt => {
                    card.DoUpdateSelectScale = true;
                    DelTask(callback);
                });
                task.ScaleCurve = CardScaleCurve;
                task.Setup(card, deck, targetDeck);
                TaskManager.Instance.AddTask(task);

                IncTask();
                CardTaskTurn turn = new CardTaskTurn(task.WaitTime + task.TaskTime - 0.2f, 0.2f, delegate(Task tt) {
                    DelTask(callback);
                });
                turn.Setup(card, CardTurnDirection.Right, false);
                turn.TargetDeck = targetDeck;
                TaskManager.Instance.AddTask(turn);
            }
        }

        public void AddCards(Suit suit, int min, int max)
        {
            if (BasicCard != null)
            {
                // Both rank limits are inclusive, so 2 to 14 creates 13 cards. Nothing is created
                // when BasicCard is missing.
                for (int rank = min; rank <= max; rank++)
                {
                    Card card = Instantiate(BasicCard);
                    card.transform.SetPositionAndRotation(deck.transform.position, deck.transform.rotation);
                    card.Suit = suit;
                    card.Rank = rank;
                    card.State = CardTurnState.Close;
                    card.Draw = false;
                    card.UpdateTransform();
                    card.UpdateCollider();
                    card.ShadowDraw = false;
                    CardManager.Add(card);
                }
            }
        }

        private void SwapCards(Card[] cards, int a, int b)
        {
            // Out-of-range indices are clamped to the array ends, and equal indices leave the
            // array unchanged.
            a = Mathf.Clamp(a, 0, cards.Length - 1);
            b = Mathf.Clamp(b, 0, cards.Length - 1);
            if (a != b)
            {
                Card card = cards[a];
                cards[a] = cards[b];
                cards[b] = card;
            }
        }

        public void SwapCardGroups(int count)
        {
            for (int n = 0; n < count; n++)
            {
                // Random.Range(2, 6) yields 2 to 5, so with 52 cards the group taken from the
                // start of the list is 26, 17, 13 or 10 cards.
                int t = deck.Count / UnityEngine.Random.Range(2, 6);
                List<Card> cards = deck.CardList.GetRange(0, t);
                deck.CardList.RemoveRange(0, t);
                var r = UnityEngine.Random.Range(0, 3);
                foreach (Card card in cards)
                {
                    // Each card goes back at a position that starts at 0–2 and grows by 0–2 per
                    // card. Once that position passes the end of the list, the remaining cards are
                    // appended.
                    if (r < deck.CardList.Count)
                    {
                        deck.CardList.Insert(r, card);
                    }
                    else
                    {
                        deck.CardList.Add(card);
                    }
                    r += UnityEngine.Random.Range(0, 3);
                }
            }
        }

        public void MoveCards(int count, bool top)
        {
            for (int n = 0; n < count; n++)
            {
                // The last list entry counts as the top and the first as the bottom.
                Card card = deck.CardList[top ? deck.CardList.Count - 1 : 0];
                deck.CardList.Remove(card);
                // The int overload of Random.Range excludes its upper bound, so the card can land
                // anywhere except the final slot.
                deck.CardList.Insert(UnityEngine.Random.Range(0, deck.CardList.Count), card);
            }
        }

        public void Shuffle(int min, int max)
        {
            // A max of zero or less skips shuffling and leaves the deck order as it is.
            if (max > 0)
            {
                // Each draw excludes max and returns min when the two are equal. The number of
                // random swaps is drawn first, and separate draws then set the group passes and
                // the two move passes.
                int shuffleCount = UnityEngine.Random.Range(min, max);
                SwapCardGroups(UnityEngine.Random.Range(min, max));
                MoveCards(UnityEngine.Random.Range(min, max), true);
                MoveCards(UnityEngine.Random.Range(min, max), false);
                Card[] cards = deck.CardList.ToArray();
                // Swaps even positions in the lower half with their mirror. For 52 cards, a runs
                // 0, 2, …, 24 against 52 − a; a = 0 gives 52, which SwapCards clamps to 51.
                for (int a = 0; a < (cards.Length / 2); a += 2)
                {
                    int b = a;
                    int c = cards.Length - a;
                    SwapCards(cards, b, c);
                }
                for (int n = 0; n < shuffleCount; n++)
                {
                    int a = UnityEngine.Random.Range(0, cards.Length);
                    int b = UnityEngine.Random.Range(0, cards.Length);
                    SwapCards(cards, a, b);
                }
                deck.CardList.Clear();
                deck.CardList.AddRange(cards);
            }
        }

        internal void MoveCardsToBottom(int t)
        {
            // Click calls this with the number of cards just collected. Each pass hands the top
            // card to SwapCard with index 0.
            for (int i = 0; i < t; i++)
            {
                deck.SwapCard(deck.TopCard(), 0);
            }
        }
    }
}
