/*
 * A static registry of every Deck in the scene, filled by Init with a scene search and emptied by
 * Release. All lookups scan that array, so Init must run before any of them. It also relays card
 * creation to a registered dealer and places cards into decks by card id or by rank and suit.
 * Finally, it drives the IDeckTask components on each deck one step at a time.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using RSG;


namespace CardGameSystem
{
	public class DeckManager
	{
		static Deck[] decks;

		static IDealer mDealer;

		public static void Init()
		{
			decks = GameObject.FindObjectsOfType<Deck>();

		}

		public static void Release()
		{
			decks = new Deck[0];
		}

		public static void RegisterDealer(IDealer dealer)
		{
			mDealer = dealer;
		}

		public static void DeleteCard(Card card)
		{
			// The card is taken out of its current deck before it is deleted, so no deck list
			// keeps a deleted card.
			Deck deck = card.CurrDeck;

			if (deck != null)
			{
				deck.RemoveCard(card);
			}

			CardManager.DeleteCard(card);
		}

		public static void DestroyCards()
		{
			// Deletes every card in every deck; RemoveCards below only empties the lists.
			foreach (Deck deck in decks)
			{
				deck.DestroyCards();
			}
		}


		public static void RemoveCards()
		{
			foreach (Deck deck in decks)
			{
				deck.RemoveAllCards();
			}

		}

		public static void CreateDealerCards()
		{
			if (mDealer != null)
			{
				mDealer.CreateCards();
			}
		}

		public static void TakeDealerCardToDeck(int cardId,CardTurnState State, int deckId )
		{
			// An unknown card id does nothing. A known card with an unknown deck id still gets its
			// State set but stays out of every deck.
			Card card = CardManager.Get(cardId);
			if (card != null)
			{
				card.State = State;
				Deck deck = GetDeck( deckId );
				if( deck != null )
				{
					deck.SetCard(card);
				}
			}
		}

		public static void TakeDealerCardToDeck(int Rank,Suit Suit, CardTurnState State, int deckId)
		{
			Card card = CardManager.Get( Suit,Rank );
			if (card != null)
			{
				card.State = State;
				Deck deck = GetDeck( deckId );
				if( deck != null )
				{
					deck.SetCard(card);
				}
			}
		}



		public static void ResetState()
		{
			foreach (Deck deck in decks)
			{
				deck.Reset();
			}
		}

		public static int GetDeckId( Deck deck )
		{
			return deck.Id;
		}

		public  static int GetDeckId( string name )
		{
			// Matches the GameObject name exactly; the first match wins, and -1 means no deck has
			// that name.
			for( int i = 0 ; i < decks.Length ; ++i )
			{
				if (string.Equals(name, decks[i].name)  )
				{
					 return decks[i].Id;
				}
			}
			return -1;
		}


		public  static Deck GetDeckWithName( string name )
		{
			for( int i = 0 ; i < decks.Length ; ++i )
			{
				if (string.Equals(name, decks[i].name)  )
				{
					 return decks[i];
				}
			}

			return null;
		}

		public static Deck GetDeck( int id )
		{
			for( int i = 0 ; i < decks.Length ; ++i )
			{
				if( decks[i].Id ==  id   )
				{
					return decks[i];
				}
			}

			return null;
		}

		public static Deck[] GetDecks()
		{
			return decks;
		}

		/// <summary>
		/// Runs at most one task per call: the first unfinished task in deck order, then component
		/// order, and returns true. It returns false only when every task reports done, the same
		/// condition IsDeckTasksDone checks.
		/// </summary>
		public static bool DoDeckTasks()
		{
			Deck[] decks = GetDecks();

			foreach (Deck deck in decks)
			{
				IDeckTask[] tasks = deck.GetComponents<IDeckTask>();

				if( tasks != null )
				{
					foreach( IDeckTask task in tasks )
					{
						if( task.IsDone() == false )
						{
							task.DoTask();
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool IsDeckTasksDone()
		{
			Deck[] decks = GetDecks();

			foreach (Deck deck in decks)
			{
				IDeckTask[] tasks = deck.GetComponents<IDeckTask>();

				if (tasks != null)
				{
					foreach (IDeckTask task in tasks)
					{
						if (task.IsDone() == false)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

	}
}
