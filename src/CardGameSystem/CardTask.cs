/*
 * Timed card-animation tasks, each built on TimerTask or TaskCollection and driving one kind of
 * card action. CardTaskDeal and CardTaskMoveGroup are collections: when they begin, they create
 * staggered CardTaskMove children (plus CardTaskTurn flips when dealing). They finish once their
 * own callback has counted every child. CardTaskMove changes deck membership the moment it begins,
 * then animates the card's world position, rotation, sorting order and optional scale toward the
 * card's target. The tasks that call TaskManager.IncWork pair it with DecWork in TaskEnded, and
 * the AddUndo methods push entries to GameStateManager with the timing and deck ids needed to
 * replay the action.
 */
using System;
using System.Collections.Generic;
using CyveTix.Game;
using UnityEngine;
using UnityEngine.Events;

namespace CardGameSystem
{
	public class CardTaskBlock : TimerTask
	{
		public CardTaskBlock(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
			// A block only sets the timer and blocking flags; it carries no card and overrides no
			// update hook.
			TimerEnabled = true;
			Blocking = true;
		}

		/// <summary>
		/// Only timing is recorded, since a block has no card or deck state to restore.
		/// </summary>
		public void AddUndo()
		{
			GameStateManager.Instance.AddUndo(new UndoBlockEntry {
				waitTime = WaitTime,
				taskTime = TaskTime});
		}
	}

	/// <summary>
	/// One planned deal step: which card goes from which deck to which, and whether it is flipped
	/// on arrival. It converts to and from JSON using the same four keys.
	/// </summary>
	public class TaskDealData
	{
		// Local data

		public int sourceDeckId;
		public int targetDeckId;
		public int cardId;
		public bool turn;

		public JSON ToJson()
		{
			return new JSON {
				["sourceDeckId"] = sourceDeckId, 
				["targetDeckId"] = targetDeckId, 
				["cardId"] = cardId, 
				["turn"] = turn};
		}

		public static TaskDealData FromJson(string jsonString)
		{
			return FromJson(new JSON(jsonString));
		}

		/// <summary>
		/// Each missing key falls back to a default (0 for ids, false for turn), so an object with
		/// only cardId 5 yields source and target deck 0 and no flip.
		/// </summary>
		public static TaskDealData FromJson(JSON json)
		{
			return new TaskDealData
			{
				sourceDeckId = json.HasField("sourceDeckId") ? json.ToInt("sourceDeckId") : 0,
				targetDeckId = json.HasField("targetDeckId") ? json.ToInt("targetDeckId") : 0,
				cardId = json.HasField("cardId") ? json.ToInt("cardId") : 0,
				turn = json.HasField("turn") ? json.ToBoolean("turn") : false
			};
		}

	}
	
	/// <summary>
	/// Cards are collected with AddCard before the task begins, and TaskBegan turns the whole list
	/// into child tasks in one pass.
	/// </summary>
	public class CardTaskDeal : TaskCollection
	{
		private float waitTime;
		private float taskTime;
		/// <summary>
		/// Extra delay between consecutive cards; card i starts after waitTime + i * interval.
		/// </summary>
		private float interval;

		// Local data
		private List<TaskDealData> dealData = new List<TaskDealData>();
		
		public CardTaskDeal(float waitTime, float interval, float taskTime, Action<Task> taskEndedCallback) : 
			base(taskEndedCallback)
		{
			// Work is counted from construction rather than from when the task begins; TaskEnded
			// releases it.
			TaskManager.IncWork();
			this.waitTime = waitTime;
			this.taskTime = taskTime;
			this.interval = interval;
		}
		
		public void AddCard(int sourceDeckId, int targetDeckId, int cardId, bool turn)
		{
			dealData.Add(new TaskDealData {
				sourceDeckId = sourceDeckId, 
				targetDeckId = targetDeckId, 
				cardId = cardId,
				turn = turn
			});
		}
		
		protected override void TaskBegan()
		{
			for (int i = 0; i < dealData.Count; i++)
			{
				TaskDealData data = dealData[i];
				// Staggered start: with waitTime 0.5 and interval 0.1, the fourth card (i = 3)
				// waits 0.8. Every child reports to WorkEnded.
				CardTaskMove move = new CardTaskMove(waitTime + i * interval, taskTime, WorkEnded);
				Card card = CardManager.Get(data.cardId);
				// Shadow drawing is switched on and select-scale updates are suspended for the
				// flight; WorkEnded turns the latter back on when this card's move ends.
				card.ShadowDraw = true;
				card.DoUpdateSelectScale = false;
				Deck sourceDeck = DeckManager.GetDeck(data.sourceDeckId);
				Deck targetDeck = DeckManager.GetDeck(data.targetDeckId);
				move.Setup(card, sourceDeck, targetDeck);
				// The dealer's scale curve is optional; without it the move leaves SelectScale
				// alone.
				if (Dealer.Instance != null && Dealer.Instance.CardScaleCurve != null)
				{
					move.ScaleCurve = Dealer.Instance.CardScaleCurve;
				}
				AddTask(move);
				
				if (data.turn)
				{
					// The flip starts 0.2 before the move finishes and lasts 0.2, so both end
					// together: a move waiting 0.8 and taking 0.4 gets a turn running from 1.0 to
					// 1.2.
					CardTaskTurn turn = new CardTaskTurn(move.WaitTime + move.TaskTime - 0.2f, 0.2f, WorkEnded);
					turn.Setup(card, CardTurnDirection.Right, false);
					turn.TargetDeck = targetDeck;				
					AddTask(turn);
				}
			}
		}
		
		protected override void TaskEnded()
		{
			TaskManager.DecWork();
		}
		
		/// <summary>
		/// Shared callback for every child: moves hand select-scale control back to their card,
		/// while turns are only counted.
		/// </summary>
		private void WorkEnded(Task task)
		{
			if (task is CardTaskMove)
			{
				CardTaskMove move = task as CardTaskMove;
				move.SourceCard.DoUpdateSelectScale = true;
			}
			
			// Every child, move or turn, increments taskCount, and Finish runs when it reaches
			// Count, the collection's task count.
			taskCount++;
			if (taskCount == Count)
			{
				Finish();
			}
		}
		
		//------------------------------------------------------------------------
		//
		//	UNDO
		//

		public void AddUndo(bool user = false)
		{
			// The user marker is pushed before the deal entry.
			if (user)
			{
				GameStateManager.Instance.AddUndo(new UndoUserEntry());
			}
			
			// The entry keeps the timing and the deal list so the whole deal can be replayed with
			// the same staggering.
			GameStateManager.Instance.AddUndo(new UndoDealEntry {
				waitTime = waitTime,
				taskTime = taskTime,
				interval = interval,
				dealData = dealData});
		}
		
		//------------------------------------------------------------------------
		//
		//	UPDATE
		//
		
		public override void Update(float delta)
		{
			base.Update(delta);
		}
	}

	/// <summary>
	/// A task whose per-frame update does nothing.
	/// </summary>
	public class CardTaskEmpty : Task
	{
		public CardTaskEmpty() : base()
		{
		}

		public override void Update(float delta)
		{
		}
	}

	/// <summary>
	/// Moves one card between decks. Setup must run before the task begins, since it fixes the card
	/// and decks and enables the timer.
	/// </summary>
	public class CardTaskMove : TimerTask
	{
		private Card				sourceCard;
		private Deck				sourceDeck;
		/// <summary>
		/// Position of the card in the source deck; read in Setup and read again when the task
		/// begins.
		/// </summary>
		private int					sourceIndex;
		private Vector2				sourcePosition;
		private float				sourceRotation;
		/// <summary>
		/// Sorting orders at the source and target slots, each raised by 150 when the task begins.
		/// </summary>
		private float				sourceSortingOrder;
		private Deck				targetDeck;
		private int					targetIndex;
		private float				targetSortingOrder;
		
		/// <summary>
		/// Optional easing for position and rotation; when null, the raw Progress is used.
		/// </summary>
		public AnimationCurve		MoveCurve;
		/// <summary>
		/// Optional curve, sampled with raw Progress, that sets SelectScale; when null, scale is
		/// not touched.
		/// </summary>
		public AnimationCurve		ScaleCurve;
		
		public Card SourceCard
		{
			get { return sourceCard; }
		}
		
		/// <summary>
		/// Static events, raised by every move instance whose CallEvents is set.
		/// </summary>
		public static event CardTaskBegan Began;
		public static event CardTaskEnded Ended;

		public CardTaskMove(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
		}
		
		//------------------------------------------------------------------------
		//
		//	SETUP
		//
		
		public void Setup(Card card, Deck sourceDeck, Deck targetDeck)
		{
			// Work is counted from Setup until TaskEnded.
			TaskManager.IncWork();
			sourceCard = card;
			this.sourceDeck = sourceDeck;
			this.targetDeck = targetDeck;
			sourceIndex = sourceDeck.GetCardIndex(card);
			TimerEnabled = true;
		}

		//------------------------------------------------------------------------
		//
		//	EVENTS
		//
		
		protected override void TaskBegan()
		{
			sourceCard.Selected = true;
			// The index is read again because tasks run earlier may have changed the source deck
			// since Setup; the sorting order below depends on it.
			sourceIndex = sourceDeck.GetCardIndex(sourceCard);
			// Deck membership changes at the start, before any animation, so deck queries made
			// during the flight already see the card in the target deck.
			sourceDeck.RemoveCard(sourceCard);
			targetDeck.InsertCard(sourceCard);
			targetIndex = targetDeck.GetCardIndex(sourceCard);
			// The +150 lifts the card above the slot's resting order at both ends of the flight.
			sourceSortingOrder = sourceDeck.GetSortingOrder(sourceIndex) + 150;
			targetSortingOrder = targetDeck.GetSortingOrder(targetIndex) + 150;
			// The start pose is captured after the deck change and also stored on the card as
			// SourcePosition and SourceRotation.
			sourcePosition = sourceCard.WorldPosition;
			sourceRotation = sourceCard.WorldRotation;
			sourceCard.SourcePosition = sourcePosition;
			sourceCard.SourceRotation = sourceRotation;

			if (CallEvents)
			{
				// Game-wide and static listeners receive the source deck and a one-card array;
				// both are skipped when CallEvents is false.
				CardGameSetup.CallCardMoveBegan(sourceCard, 0, sourceDeck, targetDeck, IsUndo);
				if (Began != null)
				{
					Began(sourceDeck, new Card[]{sourceCard});
				}
			}
		}
		
		protected override void TaskEnded()
		{
			// Releases the work counted in Setup, then deselects the card and re-enables touch
			// regardless of its state before the move.
			TaskManager.DecWork();
			sourceCard.Selected = false;
			sourceCard.TouchEnabled = true;

			if (CallEvents)
			{
				CardGameSetup.CallCardMoveEnded(sourceCard, 0, sourceDeck, targetDeck, IsUndo);
				if (Ended != null)
				{
					Ended(sourceDeck, targetDeck, new Card[]{sourceCard});
				}
			}
		}

		protected override void TaskUpdate(float delta)
		{
			// Easing applies to position and rotation only; sorting and scale follow linear
			// Progress.
			float progress = MoveCurve != null ? MoveCurve.Evaluate(Progress) : Progress;
			// sortProgress rises from 0 to 0.5 at mid-flight and falls back to 0.
			float sortProgress = Progress < 0.5f ? Progress : 1.0f - Progress;

			sourceCard.WorldPosition = Vector2.Lerp(sourcePosition, sourceCard.TargetPosition, progress);
			// LerpAngle takes the short way round, so turning from 350 to 10 degrees passes
			// through 0 and covers 20 degrees.
			sourceCard.WorldRotation = Mathf.LerpAngle(sourceRotation, sourceCard.TargetRotation, progress);
			// The sorting order blends from source to target and adds a mid-flight boost of up to
			// 100. With source 160 and target 180, Progress 0.5 gives 170 + 100 = 270, while the
			// two ends give 160 and 180.
			sourceCard.SortingOrder = (int) (Mathf.Lerp(sourceSortingOrder, targetSortingOrder, Progress) + sortProgress * 200);
			if (ScaleCurve != null)
				sourceCard.SelectScale = ScaleCurve.Evaluate(Progress);
		}

		//------------------------------------------------------------------------
		//
		//	UNDO
		//

		public void AddUndo(bool user = false)
		{
			if (user)
			{
				GameStateManager.Instance.AddUndo(new UndoUserEntry());
			}
			
			// Decks are stored as ids looked up through DeckManager.
			GameStateManager.Instance.AddUndo(new UndoMoveEntry {
				cardId = sourceCard.cardId,
				sourceDeckId = DeckManager.GetDeckId(sourceDeck),
				targetDeckId = DeckManager.GetDeckId(targetDeck),
				waitTime = WaitTime,
				taskTime = TaskTime});			
		}
	}

	/// <summary>
	/// Moves the top cardCount cards of one deck to another, one child move per card, staggered by
	/// interval.
	/// </summary>
	public class CardTaskMoveGroup : TaskCollection
	{
		private Action<Task> TaskEndedCallback;
	
		private Deck			sourceDeck;
		private Deck			targetDeck;
		private float			waitTime;
		private float			taskTime;
		private float			interval;

		private int				cardCount;
		
		/// <summary>
		/// Only the wait is set here; Setup supplies the rest and must run before the task begins.
		/// </summary>
		public CardTaskMoveGroup(float waitTime, Action<Task> taskEndedCallback = null) : 
			base(taskEndedCallback)
		{
			this.waitTime = waitTime;
		}

		public void Setup(float interval, float taskTime, Deck sourceDeck, Deck targetDeck, int cardCount)
		{
			TaskManager.IncWork();
			this.sourceDeck = sourceDeck;
			this.targetDeck = targetDeck;
			this.interval = interval;
			this.taskTime = taskTime;
			this.cardCount = cardCount;
		}

		protected override void TaskBegan()
		{
			for (int i = 0; i < cardCount; i++)
			{
				CardTaskMove move = new CardTaskMove(waitTime + i * interval, taskTime, MoveEnded);
				// Cards are picked from the top down while the source is still unchanged, because
				// every child is set up here before any of them begins. With 5 cards and cardCount
				// 3, the picks are indexes 4, 3 and 2, with waits of waitTime, +interval and
				// +2*interval. cardCount must not exceed the source deck's count.
				Card card = sourceDeck[sourceDeck.Count - i - 1];
				move.Setup(card, sourceDeck, targetDeck);
				AddTask(move);
			}
		}

		protected override void TaskEnded()
		{
			TaskManager.DecWork();
		}
		
		private void MoveEnded(Task t)
		{
			// Finished moves are counted against cardCount rather than Count, and the group
			// finishes with the last move.
			taskCount++;
			if (taskCount == cardCount)
			{
				Finish();
			}
		}

		public void AddUndo(bool user)
		{
			if (user)
			{
				GameStateManager.Instance.AddUndo(new UndoUserEntry());
			}
			GameStateManager.Instance.AddUndo(new UndoMoveGroupEntry {
				sourceDeckId = DeckManager.GetDeckId(sourceDeck),
				targetDeckId = DeckManager.GetDeckId(targetDeck),
				waitTime = waitTime,
				taskTime = taskTime,
				interval = interval,
				cardCount = cardCount});
		}
		
		//------------------------------------------------------------------------
		//
		//	UPDATE
		//
		
		public override void Update(float delta)
		{
			base.Update(delta);
		}
	}

	/// <summary>
	/// Animates a temporary local offset: the local position follows the curve from zero toward
	/// Position and snaps back to zero when the task ends. Setup must supply a non-null curve
	/// before the first update.
	/// </summary>
	public class CardTaskPosition : TimerTask
	{
		private Card Card;
		private Vector2 Position;
		private AnimationCurve Curve;
		
		public CardTaskPosition(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
			TimerEnabled = true;
		}
		
		public void Setup(Card card, Vector2 position, AnimationCurve curve)
		{
			Card = card;
			Position = position;
			Curve = curve;
		}

		protected override void TaskEnded()
		{
			Card.LocalPosition = Vector2.zero;
		}

		protected override void TaskUpdate(float delta)
		{
			Card.LocalPosition = Vector2.Lerp(Vector2.zero, Position, Curve.Evaluate(Progress));
		}
	}

	/// <summary>
	/// Same pattern for local rotation: from 0 toward Angle along the curve, reset to 0 at the end.
	/// </summary>
	public class CardTaskRotation : TimerTask
	{
		private Card Card;
		private float Angle;
		private AnimationCurve Curve;
		
		public CardTaskRotation(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
			TimerEnabled = true;
		}
		
		public void Setup(Card card, float angle, AnimationCurve curve)
		{
			Card = card;
			Angle = angle;
			Curve = curve;
		}

		protected override void TaskEnded()
		{
			Card.LocalRotation = 0;
		}

		protected override void TaskUpdate(float delta)
		{
			Card.LocalRotation = Mathf.Lerp(0, Angle, Curve.Evaluate(Progress));
		}
	}

	/// <summary>
	/// Same pattern for local scale: from one toward Scale along the curve, reset to one at the
	/// end. Vector2.Lerp clamps its factor, so curve values outside 0 to 1 are cut off at the ends.
	/// </summary>
	public class CardTaskScale : TimerTask
	{
		private Card Card;
		private Vector2 Scale;
		private AnimationCurve Curve;
		
		public CardTaskScale(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
			TimerEnabled = true;
		}
		
		public void Setup(Card card, Vector2 scale, AnimationCurve curve)
		{
			Card = card;
			Scale = scale;
			Curve = curve;
		}

		protected override void TaskEnded()
		{
			Card.LocalScale = Vector2.one;
		}

		protected override void TaskUpdate(float delta)
		{
			Card.LocalScale = Vector2.Lerp(Vector2.one, Scale, Curve.Evaluate(Progress));
		}
	}

	/// <summary>
	/// Adds nothing to TimerTask; unlike the other timer tasks here, its constructor does not set
	/// TimerEnabled.
	/// </summary>
	public class CardTaskSelect : TimerTask
	{
		public CardTaskSelect(float waitTime, float taskTime, Action<Task> taskEndedCallback = null) : 
			base(waitTime, taskTime, taskEndedCallback)
		{
		}
	}
}
