/*
 * A static front for a single IGameControl set through Init. Each action method forwards to that
 * control and does nothing while none is set. Each touch-tuning property reads from the control or
 * falls back to a built-in default. The control stays in a static field until Init is called
 * again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CardGameDef;

using UnityEngine.SceneManagement;

namespace CardGameSystem
{
	public static class GameControl
	{
		public static float timeScale = 0;

		/// <summary>
		/// The fallback values apply only while Current is null; once Init sets a control, every
		/// value except TouchScaleTime comes from it.
		/// </summary>
		public static bool TouchTaskSpeedUsed => Current != null ? Current.TouchTaskSpeedUsed : false;

		public static float TouchTaskTime => Current != null ? Current.TouchTaskTime : 0.25f;

		public static float TouchTaskSpeed => Current != null ? Current.TouchTaskSpeed : 100.0f;


		public static float TouchScaleDistance => Current != null ? Current.TouchScaleDistance : 20.0f;

		// No control has a scale time of its own, so the default always applies.
		public static float TouchScaleTime => 0.2f;

		public static float TouchFollowMaxDistance => Current != null ? Current.TouchFollowMaxDistance : 100.0f;


		public static float TouchPositionRate => Current != null ? Current.TouchPositionRate : 10.0f;

		public static float TouchRotationRate => Current != null ? Current.TouchRotationRate : 15.0f;


		/// <summary>
		/// Without a control, each read creates a new, empty curve.
		/// </summary>
		public static AnimationCurve TouchMoveCurve => Current != null ? Current.TouchMoveCurve : new AnimationCurve();

		static IGameControl Current;



		/// <summary>
		/// Passing null returns every property to its default and turns every action into a no-op.
		/// </summary>
		public static void Init( IGameControl control)
		{
			Current = control;
		}



		public static void TurnCard(Card card)
		{
			if (Current != null)
			{
				Current.TurnCard(card);
			}
		}

		public static void TurnDeck(Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo)
		{
			if (Current != null)
			{
				Current.TurnDeck(sourceDeck, targetDeck, direction, IsUndo);
			}
		}

		public static void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
		{
			if (Current != null)
			{
				Current.MoveCard(sourceDeck, targetDeck, card, direction);
			}
		}

		public static void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
		{
			if (Current != null)
			{
				Current.DragTouch(sourceDeck, card, picked, eventData);
			}
		}




		public static void PauseGame()
		{
			if (Current != null)
			{
				Current.PauseGame();
			}
		}

		public static void TouchDeck(Deck deck)
		{
			if (Current != null)
			{
				Current.TouchDeck(deck);
			}
		}

		public static void TouchCard(Card card)
		{
			if (Current != null)
			{
				Current.TouchCard(card);
			}
		}

		public static void RestoreCards()
		{
			if (Current != null)
			{
				Current.RestoreCards();
			}
		}



	}
}
