/*
 * Deals cards from the deck on this GameObject when it is clicked during play. OnClicked checks
 * the game state, an optional IDeckCheck, whether the deck is empty and whether an earlier deal is
 * still running, then DealCards builds one CardTaskDeal and queues it on TaskManager. The deck's
 * DealCounter parameter picks which DealTask to use when several are configured, and Awake and
 * Reset set it to 0. taskCount rises before each deal and falls in the task's completion callback,
 * so clicks are refused until the previous deal finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    ///     点击时发牌的Deck处理
    /// </summary>
    public class DeckClickHandlerDealer : MonoBehaviour, IDeckClickHandler, IDeckReset
    {
        /// <summary>
        /// One destination: the named deck receives one card, face up when Opened is true.
        /// </summary>
        [Serializable]
        public class DealTarget
        {
            /// <summary>
            ///     目的地Deck名称
            /// </summary>
            public string TargetDeckName;

            /// <summary>
            ///     翻牌正反
            /// </summary>
            public bool Opened;
        }

        /// <summary>
        /// Targets dealt together in one click, each taking the next card from the top.
        /// </summary>
        [Serializable]
        public class DealTask
        {
            /// <summary>
            ///     每一个发牌任务
            /// </summary>
            public List<DealTarget> Targets = new List<DealTarget>();
        }

        [Header("Deal Properties")] public List<DealTask> DealTasks = new List<DealTask>();

        /// <summary>
        /// These three timings go to the CardTaskDeal constructor in the order wait time, interval,
        /// task time.
        /// </summary>
        [RangeWithStep(0.1f, 2f, 0.1f)] public float DealTaskTime = 0.5f;

        [RangeWithStep(0f, 1f, 0.01f)] public float DealTaskCardWaitTime;

        [RangeWithStep(0.1f, 2f, 0.1f)] public float DealTaskCardInterval = 0.5f;

        private Deck deck;
        /// <summary>
        /// Number of deals still running; any non-zero value blocks new deals.
        /// </summary>
        private int taskCount;

        private void Awake()
        {
            deck = GetComponent<Deck>();
            deck.SetParameter("DealCounter", 0);
        }

        public void Reset()
        {
            deck.SetParameter("DealCounter", 0);
        }

        public bool OnClicked()
        {
            // Outside Play the click is left unhandled and false is returned; in Play it returns
            // true even when the deal is refused.
            if (CardGameSetup.Setup.GameState == GameState.Play)
            {
                var checker = GetComponent<IDeckCheck>();
                // A missing IDeckCheck counts as valid.
                var valid = checker?.IsValid() ?? true;
                if (valid && taskCount == 0 && deck.Count > 0)
                {
                    AutoPlayControl.Instance.DealMoreCards(deck);
                    GameStateManager.Instance.AddUndo(new UndoUserEntry());
                    DealCards();
                }
                else
                {
                    // Reached when the check fails, a deal is still running or the deck is empty.
                    CardGameSetup.CallDeckFailed(deck);
                }

                return true;
            }

            return false;
        }

        private void IncTask()
        {
            taskCount++;
        }

        private void DelTask()
        {
            taskCount--;
        }

        private void DealCards()
        {
            var counter = 0;
            IncTask();
            // The callback lowers taskCount when the task completes, which lets the next click
            // deal again.
            var task = new CardTaskDeal(DealTaskCardWaitTime, DealTaskCardInterval, DealTaskTime, dtask => { DelTask(); });
            task.AddUndo(false);
            TaskManager.Instance.AddTask(task);
            // With several tasks, each click deals only one of them, rotating by the stored
            // counter. With one task or none, every task is dealt.
            if (DealTasks.Count > 1)
            {
                var counting = deck.GetParameter("DealCounter");
                deck.SetParameter("DealCounter", counting + 1);
                // Example: with 3 tasks and a stored count of 4, round is 1, and 5 is stored for
                // the next click.
                var round = counting % DealTasks.Count;
                var dealtask = DealTasks[round];
                {
                    for (var j = 0; j < dealtask.Targets.Count; j++)
                    {
                        var target = dealtask.Targets[j];
                        // counter advances for every target, so each target reads one card deeper;
                        // a target with no card at that depth is skipped.
                        var card = deck.FromTop(counter++);
                        if (card != null)
                        {
                            var deckindex = DeckManager.GetDeckId(target.TargetDeckName);
                            task.AddCard(deck.Id, deckindex, card.cardId, target.Opened);
                        }
                    }
                }
            }
            else
            {
                // With zero DealTasks, the task is queued with no cards.
                for (var i = 0; i < DealTasks.Count; i++)
                {
                    var dealtask = DealTasks[i];
                    for (var j = 0; j < dealtask.Targets.Count; j++)
                    {
                        var target = dealtask.Targets[j];
                        var card = deck.FromTop(counter++);
                        if (card != null)
                        {
                            var deckindex = DeckManager.GetDeckId(target.TargetDeckName);
                            task.AddCard(deck.Id, deckindex, card.cardId, target.Opened);
                        }
                    }
                }
            }
        }
    }
}
