/*
 * Runs a two-player game of War between the local player and a CPU opponent, as a state machine
 * driven by card clicks and by the task queue going idle. Awake registers this object as the card
 * input handler and subscribes to the game-start and task-ended events. Click forwards a card to
 * the handler for the current mode, which queues animated move and turn tasks and advances the
 * state. When TaskManager has finished every queued task, TaskManager_TaskEnded resolves a pending
 * comparison or, once both base decks are empty, shows the winner and restarts. Clicks are only
 * acted on while the queue is idle, so each step finishes animating before the next begins.
 */
using CardGameSystem;
using CyveTix.Cards;
using CyveTix.Game.Data;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
	public class WarControl : MonoBehaviour, ICardInputHandler
	{
		[SerializeField]
		private AnimationCurve touchMoveCurve;

		public AnimationCurve CardMoveCurve;

		public AnimationCurve CardTurnCurve;

		public AnimationCurve CardScaleCurve;

		[Header("Game Mode")]
		public WarControl.Mode mode;

		[Header("Decks")]
		public Deck BaseDeck;

		public Deck Player1Base;

		public Deck Player1Win;

		/// <summary>
		/// Two slots per player: War uses only index 0, while War2 deals into indexes 0 and 1, so
		/// both arrays need at least two decks in that mode.
		/// </summary>
		public Deck[] Player1Wall;

		public Deck Player2Base;

		public Deck Player2Win;

		public Deck[] Player2Wall;

		[Header("Info panels")]
		public WarPlayerInfo PanelP1;

		public WarPlayerInfo PanelP2;

		private const int clickId = 100;

		private float DeselectTime;

		private bool leftHanded;

		/// <summary>
		/// Session tallies shown in the winner dialog; they are not reset when a new game is set
		/// up.
		/// </summary>
		private int player1wins;

		private int player2wins;

		/// <summary>
		/// Set to Select when a game begins, then cycled by the mode handlers;
		/// TaskManager_TaskEnded reacts only to Compare and Select.
		/// </summary>
		private WarControl.State state;

		private bool notifyVisible;

		[Header("Selection Properties")]
		public float DeselectMinTime = 2f;

		public float DeselectMaxTime = 8f;

		[Header("Touch Properties")]
		[SerializeField]
		private bool touchTaskSpeedUsed = true;

		[SerializeField]
		private float touchSpeed = 100f;

		[SerializeField]
		private float touchTaskTime = 0.25f;

		[SerializeField]
		private float touchScaleDistance = 20f;

		[SerializeField]
		private float touchFollowMaxDistance = 50f;

		[SerializeField]
		private float touchPositionRate = 8f;

		[SerializeField]
		private float touchRotationRate = 10f;

		[Header("Card Move Properties")]
		[RangeWithStep(0f, 0.5f, 0.05f)]
		public float CardMoveWaitTime = 0.1f;

		[RangeWithStep(0f, 0.5f, 0.05f)]
		public float CardMoveTaskTime = 0.25f;

		[RangeWithStep(0f, 0.5f, 0.05f)]
		public float CardMoveNextWaitTime = 0.1f;

		[Header("Card Turn Properties")]
		[RangeWithStep(0f, 0.5f, 0.05f)]
		public float CardTurnWaitTime = 0.2f;

		[RangeWithStep(0f, 0.5f, 0.05f)]
		public float CardTurnTaskTime = 0.25f;

		public CardTurnDirection CardTurnDirection = CardGameSystem.CardTurnDirection.Right;

		public bool CPU = true;

		/// <summary>
		/// Drag tasks keyed by pointer id, filled by DragTouch.
		/// </summary>
		private Dictionary<int, CardTaskTouch> moveTasks = new Dictionary<int, CardTaskTouch>();

		public static WarControl Instance { get; private set; }

		public static event OnWarResult OnResult;

		public bool TouchTaskSpeedUsed
		{
			get
			{
				return this.touchTaskSpeedUsed;
			}
		}

		public float TouchTaskSpeed
		{
			get
			{
				return this.touchSpeed;
			}
		}

		public float TouchTaskTime
		{
			get
			{
				return this.touchTaskTime;
			}
		}

		public float TouchScaleDistance
		{
			get
			{
				return this.touchScaleDistance;
			}
		}

		public float TouchFollowMaxDistance
		{
			get
			{
				return this.touchFollowMaxDistance;
			}
		}

		public float TouchPositionRate
		{
			get
			{
				return this.touchPositionRate;
			}
		}

		public float TouchRotationRate
		{
			get
			{
				return this.touchRotationRate;
			}
		}

		public AnimationCurve TouchMoveCurve
		{
			get
			{
				return this.touchMoveCurve;
			}
		}

		/// <summary>
		/// Clears the singleton and unhooks the static events, which would otherwise keep calling
		/// into this destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			WarControl.Instance = null;
			TaskManager.TaskEnded -= new TaskEnded(this.TaskManager_TaskEnded);
			CardGameSetup.OnGameBegan -= new OnGameBegan(this.CardGameSetup_OnGameBegan);
		}

		/// <summary>
		/// Saves the player's left-hand setting and forces it off for this game; OnDisable and
		/// OnApplicationPause put the saved value back.
		/// </summary>
		private void OnEnable()
		{
			this.leftHanded = GameControlSettings.LeftHand;
			GameControlSettings.LeftHand = false;
		}

		private void OnDisable()
		{
			GameControlSettings.LeftHand = this.leftHanded;
		}

		/// <summary>
		/// Clears the card input handlers before adding this one, so card clicks reach Click here.
		/// </summary>
		private void Awake()
		{
			WarControl.Instance = this;
			Card.ReleaseInputHandlers();
			Card.AddInputHandler(this);
			// Maps the 0–1 setting onto the min–max range; for example, 0.5 gives Lerp(2, 8, 0.5)
			// = 5 seconds.
			this.DeselectTime = Mathf.Lerp(this.DeselectMinTime, this.DeselectMaxTime, GameControlSettings.DeselectTime);
			CardTaskTouch.DragRotation = GameControlSettings.DragRotation;
			CardGameSetup.OnGameBegan += new OnGameBegan(this.CardGameSetup_OnGameBegan);
			TaskManager.TaskEnded += new TaskEnded(this.TaskManager_TaskEnded);
		}

		/// <summary>
		/// The result is left in the static IsWin (1 win, -1 loss, 0 draw) before
		/// GameStatisticsReporter.Report runs.
		/// </summary>
		private void ReportResult(int win)
		{
			WarControl.IsWin = win;
			GameStatisticsReporter.Report();
		}

		private void RestartGame()
		{
			WarGameManager.Instance.SetupNewGame();
		}

		/// <summary>
		/// Acts only once the whole queue has drained, not after each task. In Compare it resolves
		/// the round with a null card, which the Compare branches never read. In Select it checks
		/// whether the game is over.
		/// </summary>
		private void TaskManager_TaskEnded(Task task)
		{
			if (!TaskManager.Instance.IsBusy)
			{
				this.UpdatePanelInfo();
				switch (this.state)
				{
				case WarControl.State.Compare:
					if (this.mode == WarControl.Mode.War)
					{
						this.GameMode_War_CPU(null);
					}
					else
					{
						this.GameMode_War2_CPU(null);
					}
					break;
				case WarControl.State.Select:
					// War takes one card per round from each base and War2 takes two, so the game
					// ends only when both are exhausted.
					if (this.Player1Base.Count == 0 && this.Player2Base.Count == 0)
					{
						this.state = WarControl.State.Finished;
						// The winner is whoever holds more cards in their Win deck; equal counts
						// are a draw and leave both session tallies unchanged.
						if (this.Player1Win.Count > this.Player2Win.Count)
						{
							this.player1wins++;
							this.ReportResult(1);
							WinnerDialog.ShowDialog("War", 
								ScriptLocalization.PLAYER,
								this.Player1Win.Count.ToString(), 
								ScriptLocalization.Winner, 
								this.player1wins.ToString(), 
								"CPU", 
								this.Player2Win.Count.ToString(), 
								ScriptLocalization.Loser, 
								this.player2wins.ToString(), (int r) => {
									// Closing the dialog, whatever value it passes, starts a new
									// game.
									this.RestartGame();
								});
						}
						else if (this.Player1Win.Count < this.Player2Win.Count)
						{
							this.player2wins++;
							this.ReportResult(-1);
							WinnerDialog.ShowDialog("War", 
								ScriptLocalization.PLAYER,
								this.Player1Win.Count.ToString(), 
								ScriptLocalization.Loser, 
								this.player1wins.ToString(), 
								"CPU", 
								this.Player2Win.Count.ToString(), 
								ScriptLocalization.Winner, 
								this.player2wins.ToString(), delegate(int r)
							{
								this.RestartGame();
							});
						}
						else
						{
							this.ReportResult(0);
							WinnerDialog.ShowDialog("War", 
								ScriptLocalization.PLAYER,
								this.Player1Win.Count.ToString(), 
								ScriptLocalization.Draw, 
								this.player1wins.ToString(), 
								"CPU", 
								this.Player2Win.Count.ToString(), 
								ScriptLocalization.Draw, 
								this.player2wins.ToString(), delegate(int r)
							{
								this.RestartGame();
							});
						}
					}
					break;
				}
			}
		}

		private void CardGameSetup_OnGameBegan()
		{
			this.state = WarControl.State.Select;
		}

		private bool AnyTask()
		{
			return this.moveTasks.Count > 0;
		}

		private bool HasTask(int key)
		{
			return this.moveTasks.ContainsKey(key);
		}

		private void DelTask(int key)
		{
			if (this.HasTask(key))
			{
				this.moveTasks.Remove(key);
			}
		}

		/// <summary>
		/// Dictionary.Add throws if the pointer id is already present, so an entry has to be
		/// removed with DelTask before the same pointer starts another drag.
		/// </summary>
		private void AddTask(int key, CardTaskTouch task)
		{
			this.moveTasks.Add(key, task);
		}

		private CardTaskTouch GetTask(int key)
		{
			// Returns null for an unknown pointer id instead of throwing.
			return (!this.HasTask(key)) ? null : this.moveTasks[key];
		}

		public void TouchDeck(Deck deck)
		{
		}

		public void TouchCard(Card card)
		{
		}

		/// <summary>
		/// Returns the configured direction unchanged.
		/// </summary>
		private CardTurnDirection TurnDirection(CardTurnDirection direction)
		{
			return direction;
		}

		/// <summary>
		/// Shows each player's number of won cards, refreshed every time the task queue goes idle.
		/// </summary>
		public void UpdatePanelInfo()
		{
			this.PanelP1.text = this.Player1Win.Count.ToString();
			this.PanelP2.text = this.Player2Win.Count.ToString();
		}

		/// <summary>
		/// Queued ahead of every move or turn, so each card action is preceded by a wait task
		/// carrying its own undo entry.
		/// </summary>
		public void WaitTask()
		{
			CardTaskWait cardTaskWait = new CardTaskWait();
			cardTaskWait.AddUndo();
			TaskManager.Instance.AddTask(cardTaskWait);
		}

		public void TurnCard(Card card)
		{
			this.WaitTask();
			CardTaskTurn cardTaskTurn = new CardTaskTurn(this.CardTurnWaitTime, this.CardTurnTaskTime, null);
			cardTaskTurn.Setup(card, this.TurnDirection(this.CardTurnDirection), true);
			cardTaskTurn.ScaleCurve = this.CardScaleCurve;
			cardTaskTurn.TurnCurve = this.CardTurnCurve;
			cardTaskTurn.Blocking = true;
			cardTaskTurn.AddUndo(false);
			TaskManager.Instance.AddTask(cardTaskTurn);
		}

		/// <summary>
		/// Queues a wait and then a move. A non-None direction also queues a flip that uses the
		/// move's wait and task times, so the flip is timed with the move.
		/// </summary>
		public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
		{
			this.WaitTask();
			CardTaskMove cardTaskMove = new CardTaskMove(this.CardMoveWaitTime, this.CardMoveTaskTime, null);
			cardTaskMove.MoveCurve = this.CardMoveCurve;
			cardTaskMove.ScaleCurve = this.CardScaleCurve;
			cardTaskMove.Setup(card, sourceDeck, targetDeck);
			cardTaskMove.AddUndo(false);
			TaskManager.Instance.AddTask(cardTaskMove);
			if (direction != CardGameSystem.CardTurnDirection.None)
			{
				CardTaskTurn cardTaskTurn = new CardTaskTurn(cardTaskMove.WaitTime, cardTaskMove.TaskTime, null);
				cardTaskTurn.TargetDeck = targetDeck;
				cardTaskTurn.ScaleCurve = this.CardScaleCurve;
				cardTaskTurn.TurnCurve = this.CardTurnCurve;
				cardTaskTurn.Setup(card, direction, true);
				cardTaskTurn.AddUndo(false);
				TaskManager.Instance.AddTask(cardTaskTurn);
			}
		}

		/// <summary>
		/// Starts a drag only when deck, card and picked cards are all present. The offset keeps
		/// the grabbed card at the same distance from the pointer while it follows.
		/// </summary>
		public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
		{
			if (sourceDeck != null && card != null && picked != null)
			{
				CardTaskTouch cardTaskTouch = new CardTaskTouch(null);
				cardTaskTouch.Setup(sourceDeck, picked);
				cardTaskTouch.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
				cardTaskTouch.TouchOffset = card.WorldPosition - cardTaskTouch.TouchPosition;
				cardTaskTouch.TouchFollow = true;
				this.AddTask(eventData.pointerId, cardTaskTouch);
				TaskManager.Instance.AddTask(cardTaskTouch);
			}
		}

		/// <summary>
		/// While paused, the player's own left-hand value is restored; on resume it is forced off
		/// again, matching OnEnable and OnDisable.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				GameControlSettings.LeftHand = this.leftHanded;
			}
			else
			{
				GameControlSettings.LeftHand = false;
			}
		}

		public bool IsInputAllowed()
		{
			return true;
		}

		/// <summary>
		/// These input callbacks have no effect here, so the game is played through Click alone.
		/// </summary>
		public void DragBegan(Card card, PointerEventData data)
		{
		}

		public void DragEnded(Card card, PointerEventData data)
		{
		}

		public void Drag(Card card, PointerEventData data)
		{
		}

		public void Drop(Card card, PointerEventData data)
		{
		}

		/// <summary>
		/// In Select, only a card clicked in the player's base starts a round: both top cards are
		/// dealt face-turned to slot 0 and the state moves to Compare. Compare is reached from
		/// TaskManager_TaskEnded once those moves finish.
		/// </summary>
		public void GameMode_War_CPU(Card card)
		{
			switch (this.state)
			{
			case WarControl.State.Select:
				if (card.CurrDeck == this.Player1Base)
				{
					this.MoveCard(this.Player1Base, this.Player1Wall[0], card, CardGameSystem.CardTurnDirection.Right);
					this.MoveCard(this.Player2Base, this.Player2Wall[0], this.Player2Base.TopCard(), CardGameSystem.CardTurnDirection.Left);
					this.state = WarControl.State.Compare;
				}
				break;
			case WarControl.State.Compare:
			{
				Card card2 = this.Player1Wall[0].TopCard();
				Card card3 = this.Player2Wall[0].TopCard();
				// If either slot is empty the state stays Compare.
				if (card2 != null && card3 != null)
				{
					// Ranks are compared player against CPU; -1 means the CPU card ranks lower by
					// GameUtil's ordering, giving the pot and both cards to Player2Win, and 1
					// gives them to Player1Win.
					int num = GameUtil.CompareRank(card2.Rank, card3.Rank);
					if (num == -1)
					{
						if (this.BaseDeck.Count > 0)
						{
							// The pot size is read once, so the loop runs over exactly the cards
							// in BaseDeck at the time of the comparison.
							int count = this.BaseDeck.Count;
							for (int i = 0; i < count; i++)
							{
								this.MoveCard(this.BaseDeck, this.Player2Win, this.BaseDeck.FromTop(i), CardGameSystem.CardTurnDirection.None);
							}
						}
						this.MoveCard(this.Player1Wall[0], this.Player2Win, card2, CardGameSystem.CardTurnDirection.None);
						this.MoveCard(this.Player2Wall[0], this.Player2Win, card3, CardGameSystem.CardTurnDirection.None);
					}
					else if (num == 0)
					{
						// A tie adds both cards to BaseDeck, the pot that goes to the winner of
						// the next decided round.
						this.MoveCard(this.Player1Wall[0], this.BaseDeck, card2, CardGameSystem.CardTurnDirection.None);
						this.MoveCard(this.Player2Wall[0], this.BaseDeck, card3, CardGameSystem.CardTurnDirection.None);
					}
					else if (num == 1)
					{
						if (this.BaseDeck.Count > 0)
						{
							int count2 = this.BaseDeck.Count;
							for (int j = 0; j < count2; j++)
							{
								this.MoveCard(this.BaseDeck, this.Player1Win, this.BaseDeck.FromTop(j), CardGameSystem.CardTurnDirection.None);
							}
						}
						this.MoveCard(this.Player1Wall[0], this.Player1Win, card2, CardGameSystem.CardTurnDirection.None);
						this.MoveCard(this.Player2Wall[0], this.Player1Win, card3, CardGameSystem.CardTurnDirection.None);
					}
					this.state = WarControl.State.Select;
				}
				break;
			}
			}
		}

		private int RandomNumber(int max)
		{
			// Range with int arguments excludes 1000, so the value is 0–999 before the modulo; for
			// max 20 each result 0–19 occurs exactly 50 times.
			return UnityEngine.Random.Range(0, 1000) % max;
		}

		/// <summary>
		/// Returns slot 0's top card if it is face up, otherwise slot 1's. After the Turn step
		/// exactly one slot has been flipped, so this picks the chosen card.
		/// </summary>
		private Card GetPlayer1Card()
		{
			Card result = this.Player1Wall[0].TopCard();
			Card card = this.Player1Wall[1].TopCard();
			if (result.State == CardTurnState.Open)
			{
				return result;
			}
			return card;
		}

		private Card GetPlayer2Card()
		{
			Card result = this.Player2Wall[0].TopCard();
			Card card = this.Player2Wall[1].TopCard();
			if (result.State == CardTurnState.Open)
			{
				return result;
			}
			return card;
		}

		/// <summary>
		/// Two cards per player per round: Select deals two to each side's slots, Turn lets the
		/// player flip one of theirs while the CPU flips one of its own at random, and Compare
		/// settles the round.
		/// </summary>
		public void GameMode_War2_CPU(Card card)
		{
			switch (this.state)
			{
			case WarControl.State.Select:
				if (card.CurrDeck == this.Player1Base)
				{
					this.MoveCard(this.Player1Base, this.Player1Wall[0], card, CardGameSystem.CardTurnDirection.None);
					this.MoveCard(this.Player2Base, this.Player2Wall[0], this.Player2Base.FromTop(0), CardGameSystem.CardTurnDirection.None);
					// Deals the second card from index 1, counting on the clicked card having been
					// the top of the player's base.
					this.MoveCard(this.Player1Base, this.Player1Wall[1], this.Player1Base.FromTop(1), CardGameSystem.CardTurnDirection.None);
					this.MoveCard(this.Player2Base, this.Player2Wall[1], this.Player2Base.FromTop(1), CardGameSystem.CardTurnDirection.None);
					this.state = WarControl.State.Turn;
				}
				break;
			case WarControl.State.Turn:
				// Only clicks on the player's own slot cards count; other clicks leave the state
				// at Turn, and TaskManager_TaskEnded does not advance this state.
				if (card.CurrDeck == this.Player1Wall[0] || card.CurrDeck == this.Player1Wall[1])
				{
					this.TurnCard(card);
					// RandomNumber(20) lies in 0–19, so values below 10 give an even chance of
					// flipping either CPU slot.
					if (this.RandomNumber(20) < 10)
					{
						this.TurnCard(this.Player2Wall[0].TopCard());
					}
					else
					{
						this.TurnCard(this.Player2Wall[1].TopCard());
					}
					this.state = WarControl.State.Compare;
				}
				break;
			case WarControl.State.Compare:
			{
				Card player1Card = this.GetPlayer1Card();
				Card player2Card = this.GetPlayer2Card();
				if (player1Card != null && player2Card != null)
				{
					int num = GameUtil.CompareRank(player1Card.Rank, player2Card.Rank);
					if (num == -1)
					{
						if (this.BaseDeck.Count > 0)
						{
							int count = this.BaseDeck.Count;
							for (int i = 0; i < count; i++)
							{
								this.MoveCard(this.BaseDeck, this.Player2Win, this.BaseDeck.FromTop(i), CardGameSystem.CardTurnDirection.None);
							}
						}
						// All four slot cards go to the winner; cards not yet open are flipped as
						// they move.
						this.MoveOpenCard(this.Player1Wall[0], this.Player2Win, this.Player1Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Right);
						this.MoveOpenCard(this.Player1Wall[1], this.Player2Win, this.Player1Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Right);
						this.MoveOpenCard(this.Player2Wall[0], this.Player2Win, this.Player2Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Right);
						this.MoveOpenCard(this.Player2Wall[1], this.Player2Win, this.Player2Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Right);
					}
					else if (num == 0)
					{
						this.MoveOpenCard(this.Player1Wall[0], this.BaseDeck, this.Player1Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Right);
						this.MoveOpenCard(this.Player1Wall[1], this.BaseDeck, this.Player1Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Right);
						this.MoveOpenCard(this.Player2Wall[0], this.BaseDeck, this.Player2Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Left);
						this.MoveOpenCard(this.Player2Wall[1], this.BaseDeck, this.Player2Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Left);
					}
					else if (num == 1)
					{
						if (this.BaseDeck.Count > 0)
						{
							int count2 = this.BaseDeck.Count;
							for (int j = 0; j < count2; j++)
							{
								this.MoveCard(this.BaseDeck, this.Player1Win, this.BaseDeck.FromTop(j), CardGameSystem.CardTurnDirection.None);
							}
						}
						this.MoveOpenCard(this.Player1Wall[0], this.Player1Win, this.Player1Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Left);
						this.MoveOpenCard(this.Player1Wall[1], this.Player1Win, this.Player1Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Left);
						this.MoveOpenCard(this.Player2Wall[0], this.Player1Win, this.Player2Wall[0].FromTop(0), CardGameSystem.CardTurnDirection.Left);
						this.MoveOpenCard(this.Player2Wall[1], this.Player1Win, this.Player2Wall[1].FromTop(0), CardGameSystem.CardTurnDirection.Left);
					}
					this.state = WarControl.State.Select;
				}
				break;
			}
			}
		}

		/// <summary>
		/// Suppresses the flip for a card already face up, so only the unchosen, still-closed cards
		/// are turned while moving.
		/// </summary>
		private void MoveOpenCard(Deck source, Deck target, Card c, CardTurnDirection direction)
		{
			if (c.State == CardTurnState.Open)
			{
				direction = CardGameSystem.CardTurnDirection.None;
			}
			this.MoveCard(source, target, c, direction);
		}

		/// <summary>
		/// Always declines to deal more.
		/// </summary>
		public bool DealMore(Deck deck, PointerEventData eventData)
		{
			return false;
		}

		public void Click(Card card, PointerEventData data)
		{
			Debug.Log("WarControl.Click() - Card: " + card);
			// Locked or null cards are ignored. Dealing and play are separate checks on the
			// setup's game state, and play input is dropped while any task is still running.
			if (card != null && !card.Locked)
			{
				if (CardGameSetup.Setup.GameState == GameState.WaitDeal && card.CurrDeck == Dealer.Instance.deck && !Dealer.Instance.deck.Locked)
				{
					Dealer.Instance.DealCards();
				}
				if (CardGameSetup.Setup.GameState == GameState.Play && !TaskManager.Instance.IsBusy)
				{
					if (this.mode == WarControl.Mode.War)
					{
						this.GameMode_War_CPU(card);
					}
					else
					{
						this.GameMode_War2_CPU(card);
					}
				}
			}
		}

		public static int IsWin = 0;

		public enum Mode
		{
			War,
			War2
		}

		/// <summary>
		/// Wait and Deal are not set by the code here; the rounds cycle through Select, Turn (War2
		/// only) and Compare, and Finished ends the game.
		/// </summary>
		public enum State
		{
			Wait,
			Deal,
			Select,
			Turn,
			Compare,
			Finished
		}
	}
}
