/*
 * Declares the enums, delegates and interfaces that make up a card game framework, with no
 * implementation. Rules, input and deck behaviour are split into small interfaces, such as hand
 * rules, deck rules, dealing, shape and auto-solve, so that each can be supplied separately. The
 * delegates carry the decks, cards and undo flags for move, turn, deal and game life-cycle events.
 * The Displays alias names a string-to-Sprite dictionary, which IImageSwitch takes as its image
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Displays = System.Collections.Generic.IDictionary<string, UnityEngine.Sprite>;

namespace CardGameSystem
{
    /// <summary>
    /// Explicit numbers pin the stored values, so reordering members does not change saved data.
    /// </summary>
    [Serializable]
    public enum GroupMatchType
    {
        Or = 0,
        And = 1
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None.
    /// </summary>
    [Serializable]
    public enum NumberCompare
    {
        None = 0,
        Less = 1,
        More = 2,
        LessOrSame = 3,
        MoreOrSame = 4,
        Same = 5
    }

    [Serializable]
    public enum OpenOrder
    {
        None = 0,
        Same = 1,
        Any = 2,
        Opened = 3,
        Closed = 4,
        Alternative = 5,
        UseOpenList = 6
    }

    /// <summary>
    /// This enum has no Serializable attribute and no explicit numbers, unlike most of the enums
    /// here.
    /// </summary>
    public enum AutoPlayState
    {
        None,
        Play,
        Record,
        Ended
    }

    /// <summary>
    /// The began event has only the source deck; the ended event adds the target deck.
    /// </summary>
    public delegate void CardTaskBegan(Deck sourceDeck, Card[] cards);

    public delegate void CardTaskEnded(Deck sourceDeck, Deck targetDeck, Card[] cards);

    [Serializable]
    public enum CardTurnDirection
    {
        None = 0,
        Left = 1,
        Right = 2
    }

    [Serializable]
    public enum CardTurnState
    {
        /// <summary>
        /// NONE is -1, not 0, so default(CardTurnState) is Opening, not NONE.
        /// </summary>
        NONE = -1,
        Opening = 0,
        Open = 1,
        Closing = 2,
        Close = 3
    }

    public enum DaySlotState
    {
        NotActiveMonth,
        ActiveMonth,
        Future,
        Solved
    }

    [Serializable]
    public enum EffectCompare
    {
        Equal,
        NotEqual
    }

    [Serializable]
    public enum EffectGroup
    {
        SourceDeck,
        TargetDeck
    }

    [Serializable]
    public enum EffectMode
    {
        Static,
        RandomPerMove,
        RandomPerGame,
        NextPerMove
    }

    [Serializable]
    public enum EffectPosition
    {
        Card,
        SourceDeck,
        TargetDeck
    }

    public delegate void FileAction(Stream stream);

    /// <summary>
    /// None is bit 1 rather than 0, so default(GameState) is 0 and matches no named member.
    /// HasFlag(GameState.None) is true only when that bit is set. States combine, for example Play
    /// | Paused = 8 + 16 = 24.
    /// </summary>
    [Flags]
    public enum GameState
    {
        None = 1 << 0,
        WaitDeal = 1 << 1,
        Deal = 1 << 2,
        Play = 1 << 3,
        Paused = 1 << 4,
        AutoSolvePossible = 1 << 5,
        AutoSolve = 1 << 6,
        Solved = 1 << 7,
        Failed = 1 << 8,
        LoadGame = 1 << 9,
        SaveGame = 1 << 10,
        WinAnimation = 1 << 11,
        ShowResults = 1 << 12,
        HelpGame = 1 << 13,
        /// <summary>
        /// Wait is the highest bit, 1 &lt;&lt; 14 = 16384.
        /// </summary>
        Wait = 1 << 14
    }

    public delegate void JsonAction(String jsonString);

    /// <summary>
    /// moveIndex and IsUndo let handlers tell undone moves apart from normal ones.
    /// </summary>
    public delegate void OnCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo);

    public delegate void OnCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo);

    public delegate void OnCardMoveFailed(Card card, Deck deck);

    public delegate void OnCardPickFailed(Deck deck, Card card);

    public delegate void OnCardSelectionChanged(Card card);

    public delegate void OnCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo);

    public delegate void OnCardTurnEnded(Deck deck, Card card, CardTurnDirection direction, bool IsUndo);

    public delegate void OnDealBegan();

    public delegate void OnDealEnded();

    public delegate void OnDeckFailed(Deck deck);

    public delegate void OnDeckShuffled(Deck deck);

    public delegate void OnDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo);

    public delegate void OnDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo);

    public delegate void OnExitGame(string gameId, bool challenge);

    public delegate void OnGameBegan();

    public delegate void OnGameEnded(bool solved);

    public delegate void OnGameLoaded();

    public delegate void OnGamePaused(bool paused);

    public delegate void OnGameResultDialogClosed(string gameId, bool challenge);

    public delegate void OnGameSaved();

    public delegate void OnGameStateChanged(GameState state);

    public delegate void OnGameWinAnimationBegan();

    public delegate void OnGameWinAnimationEnded();

    public delegate void OnNewGame(string gameId);

    public delegate void OnPokerResult(PokerHand hand);

    public delegate void OnWarResult(int player);

    /// <summary>
    /// Base, card and deck input handlers share one shape and differ only in the first parameter's
    /// type.
    /// </summary>
    public interface IBaseInputHandler
    {
        bool IsInputAllowed();
        void DragBegan(object sender, PointerEventData data);
        void DragEnded(object sender, PointerEventData data);
        void Drag(object sender, PointerEventData data);
        void Drop(object sender, PointerEventData data);
        void Click(object sender, PointerEventData data);
    }

    public interface ICardInputHandler
    {
        bool IsInputAllowed();
        void DragBegan(Card card, PointerEventData data);
        void DragEnded(Card card, PointerEventData data);
        void Drag(Card card, PointerEventData data);
        void Drop(Card card, PointerEventData data);
        void Click(Card card, PointerEventData data);
        /// <summary>
        /// Only the card handler has DealMore, and it receives a deck rather than a card.
        /// </summary>
        bool DealMore(Deck deck, PointerEventData data);
    }

    public interface ICardRules
    {
        CardTurnState TurnState(Card card);
    }

    public interface IDealer
    {
        void CreateCards();
    }

    public interface IDeckAutoSolvable
    {
        bool IsSolvable(Deck deck);
    }

    public interface IDeckAutoSolve
    {
        bool IsReady();
        void DoSolve();
    }

    public interface IDeckBlocker
    {
        bool IsBlocked();
    }

    public interface IDeckCheck
    {
        bool IsValid();
    }

    public interface IDeckClickHandler
    {
        bool OnClicked();
    }

    /// <summary>
    /// Dealing asks IsTargetForCard with the card's index and the card itself, and GetDeck returns
    /// the deck these rules belong to.
    /// </summary>
    public interface IDeckDealRules
    {
        void Reset();
        bool IsTargetForCard(int index, Card card);
        bool IsOpened();
        Deck GetDeck();
    }

    public interface IDeckInputHandler
    {
        bool IsInputAllowed();
        void DragBegan(Deck deck, PointerEventData data);
        void DragEnded(Deck deck, PointerEventData data);
        void Drag(Deck deck, PointerEventData data);
        void Drop(Deck deck, PointerEventData data);
        void Click(Deck deck, PointerEventData data);
    }

    public interface IDeckMoves
    {
        bool IsPossibleMovesLeft(List<Card> cardList);
    }

    public interface IDeckReset
    {
        void Reset();
    }

    public interface IDeckRules
    {
        bool CanBePlaceCards(Deck deck, Card[] hand);
        List<int> GetRankList();
        List<Suit> GetSuitList();
    }

    public interface IDeckShape
    {
        bool Locked { get; set; }
        void Setup(LayoutDeck layout);
        void ResetState();
        void Invalidate();
        void UpdateState(float delta);
        void CalculateTargetTransform();
    }

    /// <summary>
    /// Internal interfaces such as this can be used only inside the same assembly.
    /// </summary>
    internal interface IDeckSolved
    {
        bool IsSolved(Deck deck);
    }

    internal interface IDeckTask
    {
        void DoTask();
        bool IsDone();
    }

    public interface IGameControl
    {
        void TouchDeck(Deck deck);
        void TouchCard(Card card);
        void RestoreCards();
        void PauseGame();
        void TurnDeck(Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo);
        void TurnCard(Card card);
        void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction);
        void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData);
        void CardPickFail(Card card);
        float TouchTaskSpeed { get; }
        float TouchScaleDistance { get; }
        AnimationCurve TouchMoveCurve { get; }
        bool TouchTaskSpeedUsed { get; }
        float TouchTaskTime { get; }
        float TouchFollowMaxDistance { get; }
        float TouchPositionRate { get; }
        float TouchRotationRate { get; }
    }

    public interface IHandRules
    {
        /// <summary>
        /// As an out parameter, cards must be assigned on every return path, including a false
        /// result.
        /// </summary>
        bool CanBeTakeCards(Deck deck, Card card, out Card[] cards);
        bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards);
    }

    /// <summary>
    /// The images argument uses the Displays alias, a string-to-Sprite dictionary.
    /// </summary>
    public interface IImageSwitch
    {
        void SetImage(int index, Displays images);
    }

    /// <summary>
    /// Internal, so only code in this assembly can implement or call these turn rules.
    /// </summary>
    internal interface IPackRules
    {
        bool CanBeTurned();
        Deck TurnSource();
        int HowManyCardsTurned();
        void Turn(int count);
    }

    public interface ISnapScrollRectContent
    {
        void SetVisible(bool visible);
    }

    public interface IWinAnimator
    {
        bool IsDone();
    }
}
