using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using CyveTix.Game.Data;
using CardGameSystem;
using CardGameSystem.Theme;

namespace CardGameSystem
{
	/// <summary>
	/// Drives the fifteens game: a four-card set of tens, jacks, queens or kings, or low cards
	/// summing to fifteen, is cleared to the collection deck.
	/// </summary>
	public class ClockControl : MonoBehaviour, IGameControl, ICardInputHandler
	{
		[SerializeField]
		private AnimationCurve touchMoveCurve;

		public AnimationCurve CardMoveCurve;
		public AnimationCurve CardTurnCurve;
		public AnimationCurve CardScaleCurve;

		[Header("Decks")]
	    public Deck CollectionDeck;


		[Header("Selection Properties")]
		public float DeselectMinTime = 2.0f;
		public float DeselectMaxTime = 8.0f;
		private float DeselectTime;

		private bool leftHanded;
		private bool notifyVisible;

		[Header("Touch Properties")]
		[SerializeField]
		private bool	touchTaskSpeedUsed = true;

		[SerializeField]
		private float	touchSpeed = 100.0f;

		[SerializeField] 
		private float 	touchTaskTime = 0.25f;

		[SerializeField] 
		private float 	touchScaleDistance = 20.0f;

		[SerializeField] 
		private float 	touchFollowMaxDistance = 50.0f;

		[SerializeField] 
		private float 	touchPositionRate = 8.0f;
		[SerializeField] 
		private float 	touchRotationRate = 10.0f;

		[Header("Card Move Properties")]
		[RangeWithStep(0.0f, 0.5f, 0.05f)]
		public float CardMoveWaitTime = 0.1f;
		[RangeWithStep(0.0f, 0.5f, 0.05f)]
		public float CardMoveTaskTime = 0.25f;
		[RangeWithStep(0.0f, 0.5f, 0.05f)]
		public float CardMoveNextWaitTime = 0.1f;

		[Header("Card Turn Properties")]
		[RangeWithStep(0.0f, 0.5f, 0.05f)]
		public float CardTurnWaitTime = 0.2f;
		[RangeWithStep(0.0f, 0.5f, 0.05f)]
		public float CardTurnTaskTime = 0.25f;
        
        public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;

		public bool TouchTaskSpeedUsed { get { return touchTaskSpeedUsed; } }
		public float TouchTaskSpeed { get { return touchSpeed; } }
		public float TouchTaskTime { get { return touchTaskTime; } }
		public float TouchScaleDistance { get { return touchScaleDistance; } }
		public float TouchFollowMaxDistance { get { return touchFollowMaxDistance; } }
		public float TouchPositionRate { get { return touchPositionRate; } }
		public float TouchRotationRate { get { return touchRotationRate; } }
		public AnimationCurve TouchMoveCurve { get { return touchMoveCurve; } }

		private const int clickId = 100;
        private Suit PickedSuit = Suit.Any;
        private int PickedRank = 1;

		private Dictionary<int,CardTaskTouch> moveTasks = new Dictionary<int, CardTaskTouch>();

		public static ClockControl Instance { get; private set; }

        // Called when the object is destroyed.
		void OnDestroy()
		{
			Instance = null;
            TaskManager.TaskEnded -= TaskManager_TaskEnded;
			CardGameSetup.OnGameBegan -= CardGameSetup_OnGameBegan;
		}

		// Called when the script object becomes enabled.
		void OnEnable()
		{
		    // Left-handed layout is forced off while this control is active and the player's
		    // setting is restored on disable or pause.
		    leftHanded = GameControlSettings.LeftHand;
            GameControlSettings.LeftHand = false;
		}

		// Called when the script object becomes disabled.
		void OnDisable()
		{
            GameControlSettings.LeftHand = leftHanded;
        }

		// Awake is called when the script instance is being loaded.
		void Awake()
		{
			Instance = this;
			// Drops handlers left by a previous game scene so only this control receives card
			// input.
			Card.ReleaseInputHandlers();

			Card.AddInputHandler(this);

			// Maps the 0..1 setting into the min..max range, e.g. 0.5 with defaults 2 and 8 gives
			// 5 seconds.
			DeselectTime = Mathf.Lerp(DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
			
			CardTaskTouch.DragRotation = GameControlSettings.DragRotation;

			CardGameSetup.OnGameBegan += CardGameSetup_OnGameBegan;
			TaskManager.TaskEnded += TaskManager_TaskEnded;
		}

		// Report result of the game.
		private void ReportResult()
		{
		    GameStatisticsReporter.Report();
        }

		// Restart game after success.
		private void RestartGame()
		{
            PickedSuit = Suit.Any;
            PickedRank = 1;
			ClockManager.Instance.SetupNewGame();
		}

        // Format time to string.
        private string TimeToString(TimeSpan time)
        {
            return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }

        // End of game check, called from ClockManager.CheckGameState once a change has settled: all
        // 52 cards collected win the game; a table with no set left offers a new game.
        public void UpdateState()
        {
            if (TaskManager.Instance.IsBusy || state != State.Select) return;

            if (CollectionDeck.Count == 52)
            {
                SoundPlayer.PlaySound("fanfar", 1.0f);
                ClockManager.Instance.StopGame();

                CardGameSystem.UI.GameTimeClock.Instance.SetTime(GameStateManager.Instance.GameTime, true);
                GameStateScore.Instance.SetScore(GameStateManager.Instance.Scores, true);

                SudokuResultDialog.Show(
                    I2.Loc.ScriptLocalization.RESULT, I2.Loc.ScriptLocalization.TIME, TimeToString(GameStateManager.Instance.GameTime),
                    I2.Loc.ScriptLocalization.SCORE, GameStateManager.Instance.Scores.ToString("00000"),
                    (result) => { ReportResult(); RestartGame(); });
            }
            else if (!IsPossibleMoves())
            {
                var oldWidth = ChooseBox.Width;
                ChooseBox.Width = 500;
                ChooseBox.Show(I2.Loc.ScriptLocalization.NOT_ANY_MOVES, new[] { I2.Loc.ScriptLocalization.OK }, (index) =>
                {
                    ChooseBox.Width = oldWidth;
                    RestartGame();
                });
            }
        }

        // True while the top cards of the piles hold a set: four tens or court cards of one rank,
        // or cards below ten that sum to 15.
        bool IsPossibleMoves()
        {
            var rank = new int[14];
            var values = new List<int>();
            foreach (var deck in DeckManager.GetDecks())
            {
                Card card = deck.name.StartsWith("DeckK") ? deck.TopCard() : null;
                if (card != null)
                {
                    rank[card.Rank]++;
                    if (card.Rank < 10) values.Add(card.Rank);
                }
            }
            return rank[10] == 4 || rank[11] == 4 || rank[12] == 4 || rank[13] == 4 || FifteensControl.findSum(values, 15).Count > 0;
        }

        // Called when a task is over.
        private void TaskManager_TaskEnded(Task task)
		{
			if (!TaskManager.Instance.IsBusy)
			{
				switch (state)
				{
				case State.Select:
					break;
				}
			}
		}

		// Game control state.
		public enum State { Wait, Deal, Select, Turn, Compare, Finished }

		// Current game control state.
		private State state = State.Wait;

        // Called when card game is started.
        private void CardGameSetup_OnGameBegan()
        {
			state = State.Select;
        }

		// Check if there is any move task active.
		private bool AnyTask()
		{
			return moveTasks.Count > 0;
		}

		// Check if task with givne key is available.
		private bool HasTask(int key)
		{
			return moveTasks.ContainsKey(key);
		}

		// Delete task with given key.
		private void DelTask(int key)
		{
			if (HasTask(key))
			{
				moveTasks.Remove(key);
			}
		}

		// Add new active task with given key.
		private void AddTask(int key, CardTaskTouch task)
		{
			moveTasks.Add(key, task);
		}

		// Get a task with given key.
		private CardTaskTouch GetTask(int key)
		{
			return HasTask(key) ? moveTasks[key] : null;
		}

		// Game deck selected.
		public void TouchDeck(Deck deck)
		{
	    }

		// Game card selected.
		public void TouchCard(Card card)
		{
		}

		// Get card turn direction bases on game strategy.
		private CardTurnDirection TurnDirection(CardTurnDirection direction)
		{
			return direction;
		}

		// Wait for current task over.
		public void WaitTask()
		{
			// Queued ahead of each move or turn so it starts only after earlier tasks finish.
			var wait = new CardTaskWait();
			wait.AddUndo();
			TaskManager.Instance.AddTask(wait);
		}

		// Turn card with properties defined by manager.
		public void TurnCard(Card card)
		{
			WaitTask();

			var turn = new CardTaskTurn(CardTurnWaitTime, CardTurnTaskTime);
			
			turn.Setup(card, TurnDirection(CardTurnDirection), true);
	        turn.ScaleCurve = CardScaleCurve;
		    turn.TurnCurve = CardTurnCurve;

            turn.Blocking = true;
			turn.AddUndo(false);

			TaskManager.Instance.AddTask(turn);
		}

	    // Move the card from one deck to other 
	    public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
	    {
            WaitTask();

	        var move = new CardTaskMove(CardMoveWaitTime, CardMoveTaskTime);
	        move.MoveCurve = CardMoveCurve;
	        move.ScaleCurve = CardScaleCurve;

            move.Setup(card, sourceDeck, targetDeck);
            move.AddUndo(false);
            TaskManager.Instance.AddTask(move);

		    if (direction != CardTurnDirection.None)
		    {
		        // Uses the move's timing so the card turns while it travels rather than after
		        // arriving.
		        var turn = new CardTaskTurn(move.WaitTime, move.TaskTime);

                turn.TargetDeck = targetDeck;
		        turn.ScaleCurve = CardScaleCurve;
		        turn.TurnCurve = CardTurnCurve;

                turn.Setup(card, direction, true);
		        turn.AddUndo(false);
		        TaskManager.Instance.AddTask(turn);
            }
	    }

		// Called when a card with new card task. Done by Touch device.
		public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
		{
			if (sourceDeck != null && card != null && picked != null)
			{
				var task = new CardTaskTouch();
				task.Setup(sourceDeck, picked);

				task.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
				task.TouchOffset = card.WorldPosition - task.TouchPosition;
				task.TouchFollow = true;
				
				// Keyed by pointer id so simultaneous touches each track their own drag task.
				DelTask(eventData.pointerId);
				AddTask(eventData.pointerId, task);
				TaskManager.Instance.AddTask(task);
			}
		}
        
        // Prepare application state on application pause.
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                GameControlSettings.LeftHand = leftHanded;
            }
            else
            {
                GameControlSettings.LeftHand = false;
            }
        }

        // Check if card should be used for pick operation.
        public bool IsInputAllowed()
        {
            return true;
        }

        // Drag of card has been began.
        public void DragBegan(Card card, PointerEventData data)
        {
        }

        // Drag of card has been ended.
        public void DragEnded(Card card, PointerEventData data)
        {
        }

        // Called when a card is dragged.
        public void Drag(Card card, PointerEventData data)
        {
        }

        // Called when user drop a card.
        public void Drop(Card card, PointerEventData data)
        {
        }
        
        int RandomNumber(int max)
        {
            // Result lies in 0..max-1; max of zero throws a divide-by-zero.
            return (int)UnityEngine.Random.Range(0, 1000) % max;
        }

        private List<Card> selectedCards = new List<Card>();
        
        /// <summary>
        /// A set is valid when it is exactly four cards of one rank from ten to king, or any number
        /// of cards below ten whose ranks sum to 15, e.g. 7+5+3. An empty selection sums to 0 and
        /// fails.
        /// </summary>
        bool CheckSelection()
        {
            // Sized 14 so ranks 1..13 index directly; slot 0 stays unused.
            var cards = new int[14];
            var sum = 0;

            for (int k = 0; k < selectedCards.Count; k++)
            {
                var card = selectedCards[k];

                cards[card.Rank]++;
                sum += card.Rank;
            }

            if (selectedCards.Count == 4)
            {
                if (cards[10] == 4) return true; // TEN
                if (cards[11] == 4) return true; // JACK
                if (cards[12] == 4) return true; // QUEEN
                if (cards[13] == 4) return true; // KING
            }

            // Any ten or court card outside a full set of four makes the selection invalid.
            if (cards[10] != 0) return false; // TEN
            if (cards[11] != 0) return false; // JACK
            if (cards[12] != 0) return false; // QUEEN
            if (cards[13] != 0) return false; // KING
            if (sum != 15) return false;

            return true;
        }

        private void MoveCardsToFoundation()
        {
            for (int k = 0; k < selectedCards.Count; k++)
            {
                var card = selectedCards[k];

                card.Color = Color.white;

                Deck d = card.CurrDeck;

                MoveCard(d, CollectionDeck, card, CardTurnDirection.None);
            }

            // Cleared after the moves are queued, so the next selection starts empty.
            selectedCards.Clear();
        }

        void SelectCard(Card card)
        {
            // Only cards lying in decks whose name starts with "DeckK" can be selected.
            if (card.CurrDeck.name.StartsWith("DeckK"))
            {
                // A second click on a selected card deselects it and restores its color.
                if (selectedCards.Contains(card))
                {
                    card.Selected = false;
                    card.Color = Color.white;
                    selectedCards.Remove(card);
                }
                else
                {
                    card.Selected = true;
                    card.Color = Color.yellow;
                    selectedCards.Add(card);
                }

                // Checked after every toggle, so a set is cleared as soon as it becomes valid.
                if (CheckSelection())
                {
                    MoveCardsToFoundation();
                }
            }
        }

        // Called when deck something need to be dealed.
        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            return false;
        }

        // Called when a card is clicked.
		public void Click(Card card, PointerEventData data)
		{
            Debug.Log("FifteenControl.Click() - Card: "+card);
            if (card != null)
		    {
		        if (!card.Locked)
                {
                    // A click on the dealer deck while waiting for the deal starts dealing;
                    // selection only happens during play.
                    if (CardGameSetup.Setup.GameState == GameState.WaitDeal)
                    {
                        if (card.CurrDeck == Dealer.Instance.deck)
                        {
                            if (!Dealer.Instance.deck.Locked)
                            {
                                Dealer.Instance.DealCards();
                            }
                        }
                    }

                    if (CardGameSetup.Setup.GameState == GameState.Play)
                    {
                        SelectCard(card);
                    } 
                }
		    }
		}

        // Restore all cards on board.
        public void RestoreCards()
        {

        }

        // Pause game state.
        public void PauseGame()
        {
            
        }

        // Move a card to another deck.
        public void TurnDeck(Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo)
        {

        }

        // Card can't be picked.
        public void CardPickFail(Card card)
        {
        }
	}
}
