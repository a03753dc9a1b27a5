/*
 * Runs the player's side of a card game where cards are picked from decks and cleared in groups.
 * Clicking a top card on a deck whose name starts with "DeckK" toggles it into a selection. The
 * selection is cleared to CollectionDeck when the cards' ranks add up to 15 with no rank of 10 or
 * above, or when it is four cards of one rank from 10 to 13. Moves and turns are queued as tasks
 * on TaskManager, each preceded by a wait task. The manager calls UpdateState once those tasks
 * finish; in the Select state it detects a dead end or a full collection (52 cards) and shows a
 * dialog that restarts the game.
 */
using System.Collections.Generic;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardGameSystem {
     public class FifteensControl:
        MonoBehaviour,
        IGameControl,
        ICardInputHandler,
        IBaseInputHandler
    {

        /// <summary>
        /// Only Select (set when the game-began event fires) and Wait (set by RestartGame) are
        /// assigned here, and UpdateState acts only in Select.
        /// </summary>
        public  enum State
        {
            Wait,
            Deal,
            Select,
            Turn,
            Compare,
            Finished
        }
        
        
        #region Properties 
        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy; FifteensManager reaches UpdateState through
        /// it.
        /// </summary>
        public static FifteensControl Instance { get; private set; }

        const int clickId = 100;

        [Header ("Selection Properties")]
            public float DeselectMinTime = 2f;
            public float DeselectMaxTime = 8f;
            float DeselectTime;

        [Header("Touch Properties")]
            [SerializeField] private bool touchTaskSpeedUsed = true;
            [SerializeField] private float touchSpeed        = 100.0f;

                [SerializeField] private float touchTaskTime = 0.25f;

            [SerializeField] private float touchScaleDistance = 20.0f;
            [SerializeField] private float touchFollowMaxDistance = 50.0f;

            [SerializeField] private float touchPositionRate = 8.0f;
            [SerializeField] private float touchRotationRate = 10.0f;

            public bool  TouchTaskSpeedUsed => touchTaskSpeedUsed;
            public float TouchTaskSpeed     => touchSpeed;
            public float TouchTaskTime      => touchTaskTime;

            public float    TouchScaleDistance     => touchScaleDistance;
            public float    TouchFollowMaxDistance => touchFollowMaxDistance;

            public float    TouchPositionRate    => touchPositionRate;
            public float    TouchRotationRate    => touchRotationRate;

            [SerializeField] private AnimationCurve touchMoveCurve;
            public AnimationCurve TouchMoveCurve => touchMoveCurve;

        [Header("Card Move Properties")]
            [RangeWithStep(0.0f, 0.5f, 0.05f)] public float CardMoveWaitTime = 0.1f;
            [RangeWithStep(0.0f, 0.5f, 0.05f)] public float CardMoveTaskTime = 0.25f;
            [RangeWithStep(0.0f, 0.5f, 0.05f)] public float CardMoveNextWaitTime = 0.1f;

            public AnimationCurve CardMoveCurve;

        [Header("Card Turn Properties")]
            [RangeWithStep(0.0f, 0.5f, 0.05f)] public float CardTurnWaitTime = 0.2f;
            [RangeWithStep(0.0f, 0.5f, 0.05f)] public float CardTurnTaskTime = 0.25f;
            public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;

            public AnimationCurve CardTurnCurve;
            public AnimationCurve CardScaleCurve;

        [Header("Move Effect Properties")]
            public bool    PickPositionEffect = false;
            public Vector2 PickPosition = Vector2.zero;
            public AnimationCurve PickPositionCurve;

            public bool    PickRotationEffect = false;
            public float   PickAngle = 0.0f;
            public AnimationCurve PickRotationCurve;

            public bool    PickScaleEffect = false;
            public Vector2 PickScale = Vector2.zero;
            public AnimationCurve PickScaleCurve;

        [Header("Decks")]
            public Deck CollectionDeck;
            public Deck[] GameDecks;

        #endregion
        State state;
        /// <summary>
        /// Holds the global left-hand setting while this component forces it off, so it can be
        /// restored.
        /// </summary>
        bool leftHanded;

        [Header("Sounds")]
            public AudioClip selectionSound;


        Suit PickedSuit = Suit.Any;
        int PickedRank = 1;
    
        #region Member
           

            #region Common Function

                /// <summary>
                /// Unsubscribing keeps the static setup event from calling back into a destroyed
                /// component.
                /// </summary>
                void OnDestroy ()               { Instance = null; CardGameSetup.OnGameBegan -= CardGameSetup_OnGameBegan; }


                /// <summary>
                /// Saves the global left-hand setting and forces it off; OnDisable and
                /// OnApplicationPause put the saved value back.
                /// </summary>
                void OnEnable ()    
                {
                    leftHanded = GameControlSettings.LeftHand;
                    GameControlSettings.LeftHand = false;
                }

                void OnDisable ()
                {
                    GameControlSettings.LeftHand = leftHanded;
                }

                /// <summary>
                /// Existing handlers are released before this one is added, so this component is
                /// the only registered handler for both Card and Tableau.
                /// </summary>
                void Awake () {
                    Instance = this;

                    Card.ReleaseInputHandlers ();
                    Card.AddInputHandler      (this);

                    Tableau.ReleaseInputHandlers ();
                    Tableau.AddInputHandler      (this);

                    DeselectTime = Mathf.Lerp (DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
                    CardTaskTouch.DragRotation = GameControlSettings.DragRotation;

                    CardGameSetup.OnGameBegan += CardGameSetup_OnGameBegan;
                }

                void ReportResult ()
                {
                    CyveTix.Game.Data.GameStatisticsReporter.Report();
                }

                /// <summary>
                /// Setting Wait stops UpdateState from acting until the game-began event sets
                /// Select again; the picked suit and rank go back to Any and 1.
                /// </summary>
                void RestartGame () {
                    state = State.Wait;
                    PickedSuit = Suit.Any; PickedRank = 1;
                    FifteensManager.Instance.SetupNewGame();
                }

                string TimeToString (System.TimeSpan time)
                {
                    // Uses only the Minutes and Seconds parts, so 1 h 5 min 3 s prints as "05:03"
                    // and hours are dropped.
                    return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                }

                /// <summary>
                /// Depth-first search for a subset of numbers, starting at index, that adds up to
                /// target. It returns the first match in list order, or an empty list if there is
                /// none. Values larger than the remaining target are skipped, so it assumes
                /// positive values. Example: [9,4,2,3] with target 15 tries 9 (remaining 6), then 4
                /// (remaining 2), then 2 (remaining 0), and returns [9,4,2].
                /// </summary>
                internal static System.Collections.Generic.List<int> findSum(System.Collections.Generic.List<int> numbers, int target, int index = 0)
                {
                    for (int i = index; i < numbers.Count; i++)
                    {
                        int remain = target - numbers[i];
                        if (remain < 0) continue;
                        if (remain == 0) return new System.Collections.Generic.List<int>() { numbers[i] };

                        var result = findSum(numbers, remain, i + 1);
                        if (result.Count == 0) continue;

                        result.Insert(0, numbers[i]);
                        return result;
                    }

                    return new System.Collections.Generic.List<int>();
                }

                /// <summary>
                /// Returns true at 52 collected so that UpdateState reaches its win branch instead
                /// of the dead-end dialog. Otherwise it tallies the ranks of the top cards and
                /// accepts four of a kind from 10 to 13, or any subset of ranks 1 to 9 that adds up
                /// to 15. This matches CheckSelection, where tens can only clear as four of a kind.
                /// The 14-slot array covers ranks 0 to 13.
                /// </summary>
                bool IsPossibleMoves()
                {
                    if (CollectionDeck.Count == 52) return true;

                    int[] rank = new int[14];
                    System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
                    for (int i=0; i< GameDecks.Length; i++)
                    {
                        Card card = GameDecks[i].TopCard();
                        if (card != null)
                        {
                            rank[card.Rank]++;
                            if (card.Rank >= 1 && card.Rank < 10)
                            {
                                values.Add(card.Rank);
                            }
                        }
                    }

                    if (rank[10] == 4) return true;
                    if (rank[11] == 4) return true;
                    if (rank[12] == 4) return true;
                    if (rank[13] == 4) return true;

                    var s = findSum(values, 15, 0);
                    return s.Count > 0;
                }

                /// <summary>
                /// Waits until the task queue is idle, so that animations are done and top cards
                /// are final before any moves are checked. The two checks cannot both fire, because
                /// IsPossibleMoves returns true once 52 cards are collected.
                /// </summary>
                public void UpdateState () {
                    if (TaskManager.Instance.IsBusy)  return;

                    switch (state) {
                        case State.Select:
                            if (!IsPossibleMoves())
                            {
                                // The dialog is widened to 500 for this message, and its callback
                                // restores the old width before restarting.
                                var oldWidth = ChooseBox.Width;

                                ChooseBox.Width = 500;
                                ChooseBox.Show(I2.Loc.ScriptLocalization.NOT_ANY_MOVES, new[] { I2.Loc.ScriptLocalization.OK }, (index) =>
                                {
                                    ChooseBox.Width = oldWidth;
                                    RestartGame();
                                });
                            }
                        
                            if (CollectionDeck.Count == 52)
                            {
                                SoundPlayer.PlaySound("fanfar", 1.0f);
                                FifteensManager.Instance.StopGame();

                                CardGameSystem.UI.GameTimeClock.Instance.SetTime(GameStateManager.Instance.GameTime, true);
                                GameStateScore.Instance.SetScore(GameStateManager.Instance.Scores, true);
                                
                                SudokuResultDialog.Show(
                                    I2.Loc.ScriptLocalization.RESULT, I2.Loc.ScriptLocalization.TIME, TimeToString(GameStateManager.Instance.GameTime),
                                    I2.Loc.ScriptLocalization.SCORE, GameStateManager.Instance.Scores.ToString("00000"), 
                                    (result) => {  ReportResult(); RestartGame(); });
                            }
                            break;
                    }
                }

                void CardGameSetup_OnGameBegan ()
                {
                    state = State.Select;
                }
            #endregion
            
            #region Tasks and Tasks-Dictionary

                /// <summary>
                /// Drag tasks keyed by pointer id and filled by DragTouch; AddTask uses
                /// Dictionary.Add, so a duplicate id throws, while DelTask and GetTask tolerate a
                /// missing key (GetTask returns null).
                /// </summary>
                Dictionary <int, CardTaskTouch>  moveTasks = new Dictionary <int, CardTaskTouch> ();

                bool AnyTask ()                      { return moveTasks.Count > 0; }

                bool HasTask (int key)               { return  moveTasks.ContainsKey (key); }
                void DelTask (int key)               { if (HasTask (key))  moveTasks.Remove (key); }
                void AddTask (int key,  CardTaskTouch task) { moveTasks.Add (key,  task); }

                CardTaskTouch GetTask (int key)             { return HasTask (key) ? moveTasks[key] : null; }

            #endregion

        #endregion

        #region Implementation of IGameControl

            public void TouchDeck (Deck deck) { }

            public void TouchCard (Card card) { }

            #region Turn
                /// <summary>
                /// Passes the direction through unchanged.
                /// </summary>
                CardTurnDirection TurnDirection (CardTurnDirection direction) => direction;

                /// <summary>
                /// Queues a wait task, then a blocking turn task using the configured turn timing
                /// and curves.
                /// </summary>
                public void TurnCard (Card card) {
                    WaitTask ();

                    var taskTurn          = new CardTaskTurn (CardTurnWaitTime, CardTurnTaskTime);
                    taskTurn.Setup        (card, TurnDirection (CardTurnDirection), true);
                    taskTurn.ScaleCurve   = CardScaleCurve;
                    taskTurn.TurnCurve    = CardTurnCurve;
                    taskTurn.Blocking     = true;
                    taskTurn.AddUndo (false);

                    TaskManager.Instance.AddTask (taskTurn);
                }
            #endregion

            #region Move

                public void WaitTask () {
                    var taskWait = new CardTaskWait ();
                    taskWait.AddUndo ();

                    TaskManager.Instance.AddTask (taskWait);
                }

                /// <summary>
                /// Adds nothing when the card has no current deck. The rotation and position tasks
                /// reuse the move's wait and task times, so they play during the move.
                /// </summary>
                public void CardThrowEffect (Card card, float waitTime, float taskTime) {
                    var deck = card.CurrDeck;
                    if (deck != null) {
                        if (PickRotationEffect) {
                            var taskRotation = new CardTaskRotation (waitTime, taskTime);
                            taskRotation.Setup (card, PickAngle, PickRotationCurve);
                            
                            TaskManager.Instance.AddTask (taskRotation);
                        }

                        if (PickPositionEffect) {
                            var taskPosition = new CardTaskPosition (waitTime, taskTime);

                            taskPosition.Setup (card, PickPosition, PickPositionCurve);
                            
                            TaskManager.Instance.AddTask (taskPosition);
                        }
                    }
                }

                /// <summary>
                /// With PickPositionEffect on, w is 1.5, so a task time of 0.25 becomes 0.375. The
                /// optional turn task copies the move's final timing so the card flips while it
                /// travels, and None skips the turn.
                /// </summary>
                public void MoveCard (Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction) {
                    var w = PickPositionEffect ? 1.5f : 1.0f;
                    
                    WaitTask ();
                    
                    // move
                    var taskMove        = new CardTaskMove (CardMoveWaitTime, CardMoveTaskTime * w);
                    taskMove.MoveCurve  = CardMoveCurve;
                    taskMove.ScaleCurve = CardScaleCurve;

                    taskMove.Setup (card, sourceDeck, targetDeck);
                    taskMove.AddUndo (false);

                    TaskManager.Instance.AddTask (taskMove);
                    CardThrowEffect (card, taskMove.WaitTime, taskMove.TaskTime);
                    
                    // turn card
                    if (direction != CardTurnDirection.None) {
                        var taskTurn        = new CardTaskTurn (taskMove.WaitTime, taskMove.TaskTime);
                        taskTurn.TargetDeck = targetDeck;
                        taskTurn.ScaleCurve = CardScaleCurve;
                        taskTurn.TurnCurve  = CardTurnCurve;
                        taskTurn.Setup (card, direction, true);
                        taskTurn.AddUndo (false);

                        TaskManager.Instance.AddTask (taskTurn);
                    }
                }
            #endregion

            #region Drag 

                /// <summary>
                /// Ignored unless the deck, card and picked cards are all present. The offset keeps
                /// the grab point under the pointer. The task is stored under the pointer id before
                /// it is queued, so a duplicate id throws before anything reaches TaskManager.
                /// </summary>
                public void DragTouch (Deck sourceDeck, Card card, Card [] picked, PointerEventData eventData) {
                    if (sourceDeck != null && card != null && picked != null) {
                        var task = new CardTaskTouch ();

                        task.Setup (sourceDeck, picked);
                        task.TouchPosition = GameManager.InputToWorldPosition (eventData.position);
                        task.TouchOffset   = card.WorldPosition - task.TouchPosition;
                        task.TouchFollow   = true;

                        AddTask      (eventData.pointerId, task);
                        TaskManager.Instance.AddTask (task);
                    }
                }
            #endregion

            /// <summary>
            /// While paused the saved left-hand setting is restored globally, and on resume it is
            /// forced off again.
            /// </summary>
            void OnApplicationPause (bool pause) {
                if (pause) GameControlSettings.LeftHand = leftHanded; 
                   else    GameControlSettings.LeftHand = false;
            }

            public bool IsInputAllowed () => true;

            public void DragBegan  (Card card, PointerEventData data) { }
            public void DragEnded  (Card card, PointerEventData data) { }
            public void Drag       (Card card, PointerEventData data) { }
            public void Drop       (Card card, PointerEventData data) { }

            /// <summary>
            /// Random.Range gives 0 to 999, and the modulo maps that to 0 to max-1; a max of 0
            /// throws DivideByZeroException.
            /// </summary>
            int RandomNumber (int max) { return ((Random.Range (0, 1000) % max)); }

            System.Collections.Generic.List<Card> selectedCards = new System.Collections.Generic.List<Card>();

            /// <summary>
            /// Four of a kind counts only when exactly four cards are selected. Any other selection
            /// holding a 10 to 13 fails, and the rest must add up to 15. Examples: 7,5,3 and 7,8
            /// pass, 10,5 fails, and four kings pass.
            /// </summary>
            bool CheckSelection()
            {
                int[] rank = new int[14];
                int value = 0;
                for (int i = 0; i < selectedCards.Count; i++)
                {
                    var card = selectedCards[i];
                    rank[card.Rank]++;
                    value += card.Rank;
                }

                if (selectedCards.Count == 4)
                {
                    if (rank[10] == 4) return true;
                    if (rank[11] == 4) return true;
                    if (rank[12] == 4) return true;
                    if (rank[13] == 4) return true;
                }

                if (rank[10] != 0 || rank[11] != 0 || rank[12] != 0 || rank[13] != 0) return false;

                return (value == 15);
            }

            /// <summary>
            /// Each card goes from its current deck to CollectionDeck without turning. The list is
            /// cleared after the loop so that iteration is not disturbed.
            /// </summary>
            void MoveCardsToFoundation()
            {
                for (int i=0; i<selectedCards.Count; i++)
                {
                    Card card = selectedCards[i];
                    card.Color = Color.white;
                    Deck deck = card.CurrDeck;
                    MoveCard(deck, CollectionDeck, card, CardTurnDirection.None);
                }
                selectedCards.Clear();
            }

            void PlaySelectionSound()
            {
                if (selectionSound != null)
                {
                    SoundPlayer.PlaySound(selectionSound, 1.0f);
                }
            }

            /// <summary>
            /// Only cards in decks named with the "DeckK" prefix respond. Each click toggles the
            /// card in or out of the selection with a yellow or white tint. The selection is
            /// checked after every toggle: a valid group is moved at once, and otherwise the
            /// selection sound plays, on deselecting as well.
            /// </summary>
            void SelectCard(Card card)
            {
                if (card.CurrDeck.name.StartsWith("DeckK"))
                {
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
                    if (CheckSelection())
                    {
                        MoveCardsToFoundation();
                    }
                    else PlaySelectionSound();
                }
            }

        /// <summary>
        /// Plays the sound only if something was selected, then untints and unflags every card
        /// before emptying the list.
        /// </summary>
        void DeselectCards()
        {
            if (selectedCards.Count > 0)
            {
                PlaySelectionSound();
            }
            for (int i = 0; i < selectedCards.Count; i++)
            {
                Card card = selectedCards[i];
                card.Selected = false;
                card.Color = Color.white;
            }
            selectedCards.Clear();
        }

        /// <summary>
        /// Always declines to deal more.
        /// </summary>
        public bool DealMore (Deck deck, PointerEventData eventData) {

                return false;
            }

            /// <summary>
            /// Null or locked cards are ignored. While waiting to deal, a click on the unlocked
            /// dealer deck deals the cards; during play the click selects the card.
            /// </summary>
            public void Click (Card card, PointerEventData data) {
                Debug.Log ("FifteenControl.Click() - Card: " + card);
                if (card != null && !card.Locked) {
                    if ((CardGameSetup.Setup.GameState == GameState.WaitDeal) && (card.CurrDeck == Dealer.Instance.deck) && !Dealer.Instance.deck.Locked) {
                        Dealer.Instance.DealCards ();
                    }

                    if (CardGameSetup.Setup.GameState == GameState.Play)
                    {
                        SelectCard (card);
                    }
                }
            }

            public void RestoreCards() { }

            public void PauseGame() { }
            
            public void TurnDeck (Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo) { }

            #region Not Used
                public void CardPickFail (Card card) { }
            #endregion

        #endregion

        #region Implementation of ICardInputHandler

            void IBaseInputHandler.DragBegan  (object sender, PointerEventData data) { }
            void IBaseInputHandler.DragEnded  (object sender, PointerEventData data) { }
            void IBaseInputHandler.Drag       (object sender, PointerEventData data) { }
            void IBaseInputHandler.Drop       (object sender, PointerEventData data) { }

            /// <summary>
            /// A click that reaches this handler through the base interface clears the whole
            /// selection.
            /// </summary>
            void IBaseInputHandler.Click (object sender, PointerEventData data) {
                DeselectCards();
            }

        #endregion
    }
}
