using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem {
	public static class GameUtil {
		/// <summary>
		/// 날짜를 정수 확률조작 시드로 변환
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public static int DateTimeToSeed(DateTime dateTime)
		{
			// Formats the date as eight digits and parses them, so 2024-03-05 becomes the int
			// 20240305; digits are taken from the invariant culture's Gregorian calendar.
			var t = dateTime.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
			var seed = int.Parse( t );
			return seed;
		}

		/// <summary>
		/// 확률조작 시드를 DateTime으로 변환
		/// </summary>
		/// <param name="seed"></param>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public static bool SeedToDateTime( int seed, out DateTime dateTime )
		{
			// Inverse of DateTimeToSeed: only an eight-digit yyyyMMdd value parses; a short or
			// out-of-range seed returns false with dateTime left as default.
			var t = seed.ToString();
			var success = DateTime.TryParseExact( t, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime );
			return success;
		}

		/// <summary>
		/// source -> hand로 passing이 의미가 있는가 
		/// (source -> hand)
		/// </summary>
		/// <param name="source"></param>
		/// <param name="hand"></param>
		/// <param name="target"></param>
		/// <param name="suitOrder"></param>
		/// <returns></returns>
		public static bool IsSignificantTransfer( Card source, Card hand, Card target, SuitOrder suitOrder ) {
			// A transfer counts only when the hand does not already fit on its source by suit but
			// does fit on the target, so moving it gains a new fit.
			return false == IsSuitOrderMatch( source, hand, suitOrder ) &&
				true == IsSuitOrderMatch( target, hand, suitOrder );
		}

		/// <summary>
		/// Same rule as the suit overload, using rank order with no KingOnAce or AceOnKing wrap.
		/// </summary>
		public static bool IsSignificantTransfer( Card source, Card hand, Card target, RankOrder rankOrder ) {
			return false == IsRankOrderMatch( source, hand, rankOrder ) &&
				true == IsRankOrderMatch( target, hand, rankOrder );
		}

		/// <summary>
		/// Two cards match by rank and suit, not by reference; a null on either side is never a
		/// match.
		/// </summary>
		public static bool IsSame( Card c1, Card c2 )
		{
			if( c1 == null ) return false;
			if( c2 == null ) return false;
			if( c1.Rank != c2.Rank ) return false;
			if( c1.Suit != c2.Suit ) return false;
			return true;
		}

		public static bool IsNeededSuit( Card hand, Card source, Card target ) {
			// If source and target are the same card, the move is refused before any suit test.
			if( IsSame(source,target) ) return false; // 같는 카드는 탈수 없음

			// 타겟이 지정되어 있다면..
			if( target != null ) {
				// 무늬가 다르면 올라갈 수 없다..
				if( hand.Suit != target.Suit ) return false;
			}
			return true;
		}

		public static bool IsNeededCardCount( Card[] cards, NumberCompare compare, int howMany )
		{
			// A howMany of -1 means any count and accepts every array, including an empty one.
			if( howMany == -1 ) return true;

			switch( compare )
			{
				case NumberCompare.Same:           return cards.Length == howMany;
				case NumberCompare.LessOrSame:    return cards.Length <= howMany;
				case NumberCompare.Less:          return cards.Length < howMany;
				case NumberCompare.MoreOrSame:        return cards.Length >= howMany;
				case NumberCompare.More:              return cards.Length > howMany;
			}
			// An unlisted compare value falls through and accepts.
			return true;
		}

		/// <summary>
		/// Compares value against to; for example, value 3, to 5 and LessOrSame gives true.
		/// Unlisted compare values accept.
		/// </summary>
		public static bool CompareValue( int value, int to, NumberCompare compare )
		{
			switch( compare )
			{
				case NumberCompare.Same:           return value == to;
				case NumberCompare.LessOrSame:    return value <= to;
				case NumberCompare.Less:          return value < to;
				case NumberCompare.MoreOrSame:         return value >= to;
				case NumberCompare.More:           return value > to;
			}
			return true;
		}

		/// <summary>
		/// With count -1 every card is checked; a larger count than the array length throws. An
		/// empty range returns true.
		/// </summary>
		public static bool IsOpened( Card[] cards, int count = -1 )
		{
			// 카드 갯수만큼 비교
			if( count == -1 ) count = cards.Length;
			for( int i = 0; i < count; i++ ) {
				// 하나라도 닫혀 있으면 실패
				if( cards[i].State != CardTurnState.Open ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Mirror of IsOpened: true only when each card in the range is Close.
		/// </summary>
		public static bool IsClosed( Card[] cards , int count = -1 )
		{
			// 카드 갯수만큼 비교
			if( count == -1 ) count = cards.Length;
			for( int i = 0; i < count; i++ ) {
				// 하나라도 열려 있으면 실패
				if( cards[i].State != CardTurnState.Close ) {
					return false;
				}
			}
			return true;
		}

		public static bool IsRankNeeded( Card card, int rank ) {
			// 만일 랭크가 any이면...
			if( rank == -1 ) return true; // 항상 성공

			// 단순 비교...
			return ( card.Rank == rank );
		}

		/// <summary>
		/// Open and Close cards are gated by the two flags; NONE and Closing always reject, so a
		/// card mid-turn cannot be taken.
		/// </summary>
		public static bool IsOpenStateReady( Card[] cards, bool canTakeClosed, bool canTakeOpened ) {
			for( int i = 0; i < cards.Length; i++ ) {
				Card card = cards[i];
				// 열린 카드라면 ...
				if( card.State == CardTurnState.Open &&canTakeOpened == false ) return false;
				// 닫힌 카드라면 
				if( card.State == CardTurnState.Close && canTakeClosed == false ) return false;
				if( card.State== CardTurnState.NONE ) return false;
				if( card.State == CardTurnState.Closing ) return false;
			}

			// merge...
			return true;
		}

		/// <summary>
		/// Suit.Any and any value not listed accept every card.
		/// </summary>
		public static bool IsSuitNeeded( Card card, Suit suit ) {
			switch( suit ) {
				case Suit.Any: break; // 수트 제한 없음

				case Suit.Black: if( card.IsBlack == false ) return false; break;
				case Suit.Red: if( card.IsRed == false ) return false; break;

				case Suit.Club: if( card.IsClub == false ) return false; break;
				case Suit.Diamond: if( card.IsDiamond == false ) return false; break;
				case Suit.Heart: if( card.IsHeart == false ) return false; break;
				case Suit.Spade: if( card.IsSpade == false ) return false; break;
			}

			// Merge
			return true;
		}

		/// <summary>
		/// Closed rejects only Open and Opened rejects only Close, so cards in other states pass
		/// both.
		/// </summary>
		internal static bool IsOpenNeeded (Card curr, OpenOrder order)
		{
			switch (order) {
				case OpenOrder.Any:
				break;
				case OpenOrder.Closed:
				if (curr.State == CardTurnState.Open)
					return false;
				break;
				case OpenOrder.Opened:
				if (curr.State == CardTurnState.Close)
					return false;
				break;
				default:
				break;
			}
			return true;//Any or Merge
		}

		/// <summary>
		/// An empty array always passes. Each ordered case compares neighbours, so a single card
		/// passes every order.
		/// </summary>
		public static bool IsRankOrderReady (Card[] cards, RankOrder order, bool KingOnAce = false, bool AceOnKing = false)
		{
			//카드가 없으면 체크할필요x
			if (cards.Length > 0) {
				int first = cards [0].Rank;//첫번째 카드의 숫자를 기억해둡니다.
				switch (order) {
					case RankOrder.Any:
					// 약식인데 아무거나 가능
					break;
					case RankOrder.Even:
					foreach (var card in cards) {
						if (card.IsOdd)//짝수가 아니면 실패
							return false;
					}
					break;
					case RankOrder.Odd:
					foreach (var card in cards) {
						if (card.IsEven)//홀수가 아니면 실패
							return false;
					}
					break;
					// first counts down from the first rank; with KingOnAce, after Ace it wraps to
					// 13, so 2, A, K passes.
					case RankOrder.DecByOne:// 1차이로 내려감 수트는 상관x
					foreach (var card in cards) {
						if (card.Rank != first--)
							return false;
						if (KingOnAce && first == 0)
							first = 13;
					}
					break;
					case RankOrder.Decrease://내림차수 수트는 상관x
					// cPrev holds the current card and cCurr the one before it; each later card
					// must be strictly lower.
					Card cPrev = null;
					Card cCurr = null;
					foreach (var card in cards) {
						cCurr = cPrev;
						cPrev = card;
						if (cCurr != null) {
							if (cPrev.Rank >= cCurr.Rank)
								return false;
						}
					}
					break;
					// first counts up; with AceOnKing, after King it wraps to 1, so Q, K, A
					// passes.
					case RankOrder.IncByOne://1차이로 올라감 수트는 상관x
					foreach (var card in cards) {
						if (card.Rank != first++)
							return false;
						if (AceOnKing && first == 14)
							first = 1;
					}
					break;
					case RankOrder.Increase://오름차순  수트는 상관x
					Card cNext = null;
					Card cCurr2 = null;
					foreach (var card in cards) {
						cCurr2 = cNext;
						cNext = card;
						if (cCurr2 != null) {
							if (cNext.Rank <= cCurr2.Rank)
								return false;
						}
					}
					break;
					case RankOrder.Same:
					// 숫자가 동일해야 함
					foreach (Card c in cards) {
						if (c.Rank != first)
							return false;
					}
					break;
					// Each card must equal the previous rank or be one higher, with no wrap, so 5,
					// 5, 6 passes and 5, 7 fails.
					case RankOrder.SameOrIncByOne:
					// 숫자가 같거나 1 올라가야 함
					Card c1 = null;
					Card c2 = null;
					foreach (Card c in cards) {
						c2 = c1;
						c1 = c;
						if (c2 != null) {
							if (c1.Rank != c2.Rank && c1.Rank - 1 != c2.Rank)
								return false;
						}
					}
					break;
					case RankOrder.SameOrIncrease:
					// 숫자가 오름차순
					Card c3 = null;
					Card c4 = null;
					foreach (Card c in cards) {
						c4 = c3;
						c3 = c;
						if (c4 != null) {
							if (c4.Rank > c3.Rank)
								return false;
						}
					}
					break;
					case RankOrder.SameOrDecByOne:
					// 숫자가 같거나 1 내려가야 함
					Card c5 = null;
					Card c6 = null;
					foreach (Card c in cards) {
						c6 = c5;
						c5 = c;
						if (c6 != null) {
							// Each card must equal the previous rank or be one lower, so 7, 7, 6
							// passes.
							if (c5.Rank != c6.Rank && c5.Rank != c6.Rank - 1)
								return false;
						}
					}
					break;
					case RankOrder.SameOrDecrease:
					// 숫자가 내림차순
					Card c7 = null;
					Card c8 = null;
					foreach (Card c in cards) {
						c8 = c7;
						c7 = c;
						if (c8 != null) {
							if (c8.Rank < c7.Rank)
								return false;
						}
					}
					break;
					case RankOrder.IncOrDecByOne:
					// Neighbours must differ by one either way; AceOnKing lets K precede A, and
					// KingOnAce lets A precede K.
					Card c9 = null;
					Card c0 = null;
					foreach (Card c in cards) {
						c0 = c9;
						c9 = c;
						if (c0 != null) {
							// 1 차이로 옮김
							int inc = c9.Rank - 1;
							int dec = c9.Rank + 1;
							if (AceOnKing && inc < 1) inc += 13;
							if (KingOnAce && dec > 13) dec -= 13;
							if (inc != c0.Rank && dec != c0.Rank)
								return false;
						}
					}
					break;
				}
			}
			return true; // merge...
		}
		/// <summary>
		/// Spade is not listed and falls to 0, the same as Black, so spade cards share a bucket.
		/// </summary>
		internal static int SuitToIndex (Suit suit)
		{
			switch (suit) {
				case Suit.Black:
				return 0;
				case Suit.Diamond:
				return 1;
				case Suit.Club:
				return 2;
				case Suit.Heart:
				return 3;
			}
			return 0;
		}
		/// <summary>
		/// Only exactly five cards are scored; any other count returns None.
		/// </summary>
		internal static PokerHand GetJacksOrBetterResult (List<Card> cards)
		{
			if (cards.Count == 5) {
				int[] suits = new int[5];
				// Counts per rank use slots 1 to 13; an Ace is also counted in slot 14 so A-high
				// straights can be found.
				int[] numbs = new int[15];
				for (int i = 0; i < 5; i++) {
					suits [i] = GameUtil.SuitToIndex (cards [i].Suit);
					numbs [cards [i].Rank]++;
					if (cards [i].Rank == 1)//Ex) 2233334
						numbs [14]++;
				}

				// Checks run from best hand down and the first hit wins, so the order must stay
				// highest first.
				if (GameUtil.isRoyalFlush (suits, numbs))//스트레이트 플러시 -> 로열 스트레이트 (마지막에 검사함)
					return PokerHand.RoyalFlush;
				else if (GameUtil.isStraightFlush (suits, numbs))//스트레이트 플러시 (추가)
					return PokerHand.StraightFlush;
				else if (GameUtil.isFiveOfKind (suits, numbs))//파이브카드 (추가)
					return PokerHand.FiveOfKind;
				else if (GameUtil.isFourOfKind (suits, numbs))//포카드  (4stack or 4card)
					return PokerHand.FourOfKind;
				else if (GameUtil.isFullHouse (suits, numbs))//풀 하우스 (Triple + Double) 
					return PokerHand.FullHouse;
				else if (GameUtil.isFlush (suits, numbs))//플러쉬 (수트가 같음)
					return PokerHand.Flush;
				else if (GameUtil.isStraight (suits, numbs))//스트레이트 (순서대로)
					return PokerHand.Straight;
				else if (GameUtil.isThreeOfKind (suits, numbs))//트리플 (3stack or 3card)
					return PokerHand.ThreeOfKind;
				else if (GameUtil.isTwoPairs (suits, numbs))//투페어 (카드 2개 * 2set)
					return PokerHand.TwoPairs;
				else if (GameUtil.isJacksOrBetter (suits, numbs))//잭스오얼베러 (JQKA)
					return PokerHand.JacksOrBetter;
			}
			return PokerHand.None;
		}

		internal static bool isFlush (int[] suits, int[] numbs)
		{
			int[] suitCounts = new int[4];
			for (int s = 0; s < 5; s++) {
				suitCounts [suits [s]]++;
			}
			return suitCounts [0] == 5 || suitCounts [1] == 5 || suitCounts [2] == 5 || suitCounts [3] == 5;
		}
		internal static bool isStraight (int[] suits, int[] numbs)
		{
			int straightCounts = 0;
			int maxCounts = 0;
			// Walks ranks 1 to 14 and finds the longest run of single counts, so both A-2-3-4-5
			// and 10-J-Q-K-A give 5.
			for (int n = 1; n < 15; n++) {
				if (numbs [n] == 1)
					straightCounts++;
				else
					straightCounts = 0;

				if (straightCounts > maxCounts)
					maxCounts = straightCounts;
			}
			return maxCounts == 5;
		}
		internal static bool isFiveOfKind (int[] suits, int[] numbs)
		{
			// Scans the slot 14 Ace copy too, so an Ace count is seen twice but still gives the
			// same answer.
			for (int n = 0; n < numbs.Length; n++) {
				if (numbs [n] == 5) {
					return true;
				}
			}
			return false;
		}
		internal static bool isFourOfKind (int[] suits, int[] numbs)
		{
			for (int n = 0; n < numbs.Length; n++) {
				if (numbs [n] == 4) {
					return true;
				}
			}
			return false;
		}
		internal static bool isThreeOfKind (int[] suits, int[] numbs)
		{
			for (int n = 0; n < numbs.Length; n++) {
				if (numbs [n] == 3) {
					return true;
				}
			}
			return false;
		}
		internal static bool isTwoOfKind (int[] suits, int[] numbs)
		{
			for (int n = 0; n < numbs.Length; n++) {
				if (numbs [n] == 2) {
					return true;
				}
			}
			return false;
		}
		internal static bool isTwoPairs (int[] suits, int[] numbs)
		{
			int doubleCounts = 0;
			// Slot 14 is skipped so a pair of Aces is counted once, not twice.
			for (int n = 1; n < 14; n++) {
				if (numbs [n] == 2) {
					doubleCounts++;
				}
			}
			return doubleCounts == 2;
		}
		internal static bool isFullHouse (int[] suits, int[] numbs)
		{
			return isThreeOfKind (suits, numbs) && isTwoOfKind (suits, numbs);
		}
		/// <summary>
		/// A pair of Jacks, Queens, Kings or Aces; it runs last, after two pairs and better hands
		/// are ruled out.
		/// </summary>
		internal static bool isJacksOrBetter (int[] suits, int[] numbs)
		{
			if (isTwoOfKind (suits, numbs)) {
				if (numbs [11] == 2 || numbs [12] == 2 || numbs [13] == 2 || numbs [1] == 2) {
					return true;
				}
			}
			return false;
		}
		internal static bool isStraightFlush (int[] suits, int[] numbs)
		{
			return GameUtil.isFlush (suits, numbs) && GameUtil.isStraight (suits, numbs);
		}
		/// <summary>
		/// An Ace with a King in a straight flush can only be 10 to A, since A-2-3-4-5 has no King.
		/// </summary>
		internal static bool isRoyalFlush (int[] suits, int[] numbs)
		{
			if (GameUtil.isStraightFlush (suits, numbs))
				return (numbs [1] == 1 && numbs [13] == 1);
			else
				return false;
		}

		internal static bool IsOpenOrderReady (Card[] hand, OpenOrder order)
		{
			switch (order) {
				case OpenOrder.Alternative:
				//open중에 close가 있는지 혹은 close중에 open가 없는지 체크
				for (int i = 0; i < hand.Length - 1; i++) {
					Card c1 = hand [i];
					Card c2 = hand [i + 1];
					if (c1.State == c2.State)
						return false;
				}
				break;
				case OpenOrder.Closed:
				// 카드가 열려 있으면 실패
				for (int i = 0; i < hand.Length; i++) {
					if (hand [i].State == CardTurnState.Open)
						return false;
				}
				break;
				case OpenOrder.Opened:
				// 카드가 닫혀 있으면 실패
				for (int i = 0; i < hand.Length; i++) {
					if (hand [i].State == CardTurnState.Close)
						return false;
				}
				break;
				case OpenOrder.Same:
				// 하나라도 상태가 다르면 실패
				for (int i = 1; i < hand.Length; i++) {
					if (hand [0].State != hand [i].State)
						return false;
				}
				break;
			}
			return true;// Any or Merge
		}

		/// <summary>
		/// Compares one deck card with one hand card; both must be non-null for Alternative and
		/// Same.
		/// </summary>
		internal static bool IsOpenOrderMatch (Card deck, Card hand, OpenOrder order)
		{
			switch (order) {
				case OpenOrder.Alternative:
				//deck이랑 hand가 동일하면 실패
				if (deck.State == hand.State)
					return false;
				break;
				case OpenOrder.Closed:
				//hand가 열려있으면 실패
				if (hand.State == CardTurnState.Open)
					return false;
				break;
				case OpenOrder.Opened:
				//hand가 닫혀있으면 실패
				if (hand.State == CardTurnState.Close)
					return false;
				break;
				case OpenOrder.Same:
				//hand랑 deck가 다르면 실패
				if (deck.State != hand.State)
					return false;
				break;
			}
			return true;// Any or Merge
		}

		/// <summary>
		/// Ace ranks above King here: CompareRank(1, 13) gives +1.
		/// </summary>
		public static int CompareRank (int r1, int r2)
		{
			if (r1 == 1) r1 = 14; // A
			if (r2 == 1) r2 = 14; // A

			if (r1 < r2)
				return -1;
			if (r1 > r2)
				return +1;
			return 0;
		}
		/// <summary>
		/// Matches optionA, and optionB too only when useOptionB is set.
		/// </summary>
		public static bool CompareRank (int rank, int optionA, int optionB, bool useOptionB)
		{
			if (useOptionB)
				return (rank == optionA || rank == optionB);
			else
				return (rank == optionA);
		}

		/// <summary>
		/// With KingOnAce, a target below 1 wraps up by 13, so a target of 0 after an Ace becomes
		/// 13.
		/// </summary>
		public static bool CompareRankKingOnAce (int value, int rank, bool KingOnAce)
		{

			//킹 기준 에이스 체크 : 킹다음은 항상 에이스 같은 숫자는 다르다 취급하므로 계산
			if (KingOnAce && rank < 1) {
				while (rank < 1) {
					rank += 13;
				}
			}

			return (value == rank);
		}
		/// <summary>
		/// With AceOnKing, a target above 13 wraps down by 13, so 14 after a King becomes 1.
		/// </summary>
		public static bool CompareRankAceOnKing (int value, int rank, bool AceOnKing)
		{

			//에이스 기준 킹체크 : 에이스 다음은 항상 킹 같은 숫자는 다르다 취급하므로 계산
			if (AceOnKing && rank > 13) {
				while (rank > 13) {
					rank -= 13;
				}
			}

			return (value == rank);
		}
		public static bool IsRankOrderMatch (Card deck, Card hand, RankOrder order, bool KingOnAce = false, bool AceOnKing = false)
		{
			//땅,덱 체크 : deck의 카드값이 있어야 hand를 비교할수 있다. 해당필드가 비어있다면 false
			if (deck != null) {
				int deckRank = deck.Rank;//deck 위치의 rank를 기억
				 switch (order) {
					case RankOrder.Any:
					// 랭크는 체크하지 않음
					break;
					case RankOrder.Even:
					//가져가려는 Hand의 숫자가 짝수가 아니면 실패
					if (!hand.IsEven)
						return false;
					break;
					case RankOrder.Odd: // 홀수
					if (hand.IsEven)
						return false;
					break;
					case RankOrder.DecByOne://1차이로 내려감
					if (!CompareRankKingOnAce (hand.Rank, deckRank - 1, KingOnAce))
						return false;
					break;
					case RankOrder.Decrease:
					if (hand.Rank >= deckRank)
						return false;
					break;
					case RankOrder.IncByOne://1차이로 올라감
					if (!CompareRankAceOnKing (hand.Rank, deckRank + 1, AceOnKing))
						return false;
					break;
					case RankOrder.Increase:
					//큰수를 선택하지 않았다면
					if (hand.Rank <= deckRank)
						return false;
					break;
					case RankOrder.Same:
					// 숫자가 다르면 실패
					if (hand.Rank != deckRank)
						return false;
					break;
					case RankOrder.SameOrIncByOne:
					if (hand.Rank != deckRank + 1 && hand.Rank != deckRank)
						return false;
					break;
					case RankOrder.SameOrIncrease:
					if (hand.Rank < deckRank)
						return false;
					break;
					case RankOrder.SameOrDecByOne:
					if (hand.Rank != deckRank - 1 && hand.Rank != deckRank)
						return false;
					break;
					case RankOrder.SameOrDecrease:
					if (hand.Rank > deckRank)
						return false;
					break;
					case RankOrder.IncOrDecByOne:
					//1 차이로 이동
					int inc = hand.Rank - 1;
					int dec = hand.Rank + 1;
					if (AceOnKing && inc < 1) inc += 13;
					if (KingOnAce && dec > 13) dec -= 13;
					if (inc != deckRank && dec != deckRank)
						return false;
					break;
				}
				return true;// Any or Merge
			}
			return false;
		}

		public static bool IsSuitOrderReady (Card[] cards, SuitOrder order)
		{
			//카드가 없으면 체크할필요x
			if (cards.Length > 0) {
				Suit first = cards [0].Suit; //첫번째 카드의 무늬를 기억해둡니다.
				switch (order) {
					case SuitOrder.Any:
					// 수트 제한 없음
					break;
					case SuitOrder.Red:
					foreach (Card card in cards) {
						if (!card.IsRed)
							return false;
					}
					break;
					case SuitOrder.Black:
					foreach (Card card in cards) {
						if (!card.IsBlack)
							return false;
					}
					break;
					case SuitOrder.Heart:
					foreach (Card card in cards) {
						if (!card.IsHeart)
							return false;
					}
					break;
					case SuitOrder.Diamond:
					foreach (Card card in cards) {
						if (!card.IsDiamond)
							return false;
					}
					break;
					case SuitOrder.Club:
					foreach (Card card in cards) {
						if (!card.IsClub)
							return false;
					}
					break;
					case SuitOrder.Spade:
					foreach (Card card in cards) {
						if (!card.IsSpade)
							return false;
					}
					break;
					case SuitOrder.Same:
					// 수트가 다르면 실패
					foreach (Card card in cards) {
						if (first != card.Suit)
							return false;
					}
					break;
					// Neighbours must differ in colour; a card both not red and not black passes
					// either way.
					case SuitOrder.AlternativeColor:
					Card c1 = null;
					Card c2 = null;
					foreach (Card c in cards) {
						c2 = c1;
						c1 = c;
						if (c2 != null) {// 둘다 red이거나 둘다 black이면 fail
							if (c1.IsRed && c2.IsRed)
								return false;
							if (c1.IsBlack && c2.IsBlack)
								return false;
						}
					}
					break;
				}
			}

			return true; // merge...
		}
		public static bool IsSuitOrderMatch (Card deck, Card hand, SuitOrder order)
		{
			// 가져가려는 카드 없음
			if (hand == null)
				return false;
			switch (order) {
				case SuitOrder.Any:
				// 수트 제한 없음
				break;
				case SuitOrder.Red:
				if (!hand.IsRed)
					return false;
				break;
				case SuitOrder.Black:
				if (!hand.IsBlack)
					return false;
				break;
				case SuitOrder.Heart:
				if (!hand.IsHeart)
					return false;
				break;
				case SuitOrder.Diamond:
				if (!hand.IsDiamond)
					return false;
				break;
				case SuitOrder.Club:
				if (!hand.IsClub)
					return false;
				break;
				case SuitOrder.Spade:
				if (!hand.IsSpade)
					return false;
				break;
				case SuitOrder.Same:
				// 수트가 다르면 실패
				if (deck != null && deck.Suit != hand.Suit)
					return false;
				break;
				case SuitOrder.AlternativeColor:
				if (deck != null) {// 둘다 red이거나 둘다 black이면 실패로 검사
					if (deck.IsRed && hand.IsRed) return false;
					if (deck.IsBlack && hand.IsBlack) return false;
				}
				break;
			}

			return true;
		}
		//CustomSuiteOrder로 사용자가 원하는 순서를 입력할 수 있습니다
		/// <summary>
		/// 무늬의 순서가 같으면 true 다르면 False
		/// </summary>
		/// <param name="suitList"></param>
		/// <param name="hand"></param>
		/// <returns></returns>
		public static bool IsSuitOrderByList (Suit[] suitList, Card[] hand)
		{
			// Null inputs return true; a list shorter than the hand returns false.
			if (suitList != null && hand != null) {
				if (suitList.Length < hand.Length)
					return false;

				for (int i = 0; i < hand.Length; i++) {
					if (suitList [i] != hand [i].Suit)
						return false;
				}
			}
			return true;
		}
		//리스트 순서만큼 진행 :  순서쌍에는 영향없이 주어진 리스트만큼 진행했는지 체크
		internal static bool IsSuitOrderByList (Card card, List<Suit> suitList, int currIndex)
		{
			//유효성검사
			if (suitList != null && card != null && (currIndex >= 0 && currIndex < suitList.Count)) {
				return IsSuitNeeded (card, suitList [currIndex]);
			}
			return false;
		}
		//CustomRankOrder로 사용자가 원하는 순서를 입력할 수 있습니다
		public static bool IsRankOrderByList (int[] rankList, Card[] hand)
		{
			if (rankList != null && hand != null) {
				if (rankList.Length < hand.Length)
					return false;

				for (int i = 0; i < hand.Length; i++) {
					if (rankList [i] != hand [i].Rank)
						return false;
				}
			}
			return true;
		}
		//리스트 순서만큼 진행 :  순서쌍에는 영향없이 주어진 리스트만큼 진행했는지 체크
		internal static bool IsRankOrderByList (Card card, List<int> rankList, int currIndex)
		{
			//유효성검사
			if (rankList != null && card != null && (currIndex >= 0 && currIndex < rankList.Count)) {
				return IsRankNeeded (card, rankList [currIndex]);
			}
			return false;
		}
		//리스트 순서대로 진행 : 주어진 순서대로 진행했는지 쌍으로 체크
		internal static bool IsRankOrderByMatch (Card card, List<int> rankList, Card prev)
		{
			//유효성 검사
			if (rankList != null && card != null && prev != null) {
				// Finds each slot holding prev's rank and tests card against the next slot; the
				// first match that has a next slot decides.
				for (int i = 0; i < rankList.Count; i++) {//prev의 카드숫자가 list에서 몇번째인지 확인 후  그 다음 숫자로 card가 맞는지 체크
					if (prev.Rank == rankList [i]) {
						int next = i + 1;
						if (next < rankList.Count)
							return IsRankNeeded (card, rankList [next]);
					}
				}
			}
			return false;
		}
		//리스트 이어진것으로 생각해서 진행 : cards가 주어진 순서대로 진행했는지 체크해보고 이상하면 false, 같다면 cards가 멈추고 list를 계속 진행
		internal static bool IsRankOrderByMatch (List<int> rankList, Card[] cards)
		{
			//유효성검사
			if (rankList != null && cards != null) {
				//숫자가 겹칠수 있으므로 cards의 첫 카드의 숫자에 해당하는 그룹을 먼저 찾습니다. (못찾으면 -1 반환)
				int startPoint = -1;
				for (int i = 0; i < rankList.Count; i++) {
					// Starts at the first list slot equal to the first card's rank; an empty cards
					// array throws here.
					if (rankList [i] == cards [0].Rank) {
						startPoint = i;
						break;
					}
				}
				//list에는 존재하지만 체크해볼 숫자가 비교하기에 list보다 많지않아야 비교할 수 있습니다.
				//최소 한개이상 card가 주어졌다는 가정하에 card도 list의 시작점 ~ list 끝까지만 비교 가능합니다
				if (startPoint != -1 && cards.Length <= rankList.Count - startPoint) {
					for (int i = 0; i < cards.Length; i++) {
						if (rankList [i + startPoint] != cards [i].Rank)
							return false;
					}
					return true;
				}
			}
			return false;
		}
		//CustomOpenOrder로 사용자가 원하는 순서를 입력할 수 있습니다.
		internal static bool IsOpenOrderByList (CardTurnState[] openList, Card[] hand)
		{
			// Null inputs return true; a list shorter than the hand returns false.
			if (openList != null && hand != null) {
				if (openList.Length < hand.Length)
					return false;

				for (int i = 0; i < hand.Length; i++) {
					if (openList [i] != hand [i].State)
						return false;
				}
			}
			return true;
		}
		//리스트 순서만큼 진행 :  순서쌍에는 영향없이 주어진 리스트만큼 진행했는지 체크
		internal static bool IsOpenOrderByList (Card card, List<CardTurnState> openList, int currIndex)
		{
			//유효성검사
			if (openList != null && card != null && (currIndex >= 0 && currIndex < openList.Count)) {
				// Requires an exact state match, so a Closing card never matches Open or Close.
				return (card.State == openList [currIndex]);
			}
			return false;
		}
	}
}
