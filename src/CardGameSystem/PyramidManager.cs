/*
 * Runs one Pyramid solitaire table as a Unity component. InitializeGame wires up scoring, speed
 * settings and the managers, then a delayed WaitInitializer either resumes a saved game or
 * prepares a deal. Update is the frame loop: it drives the GameState machine, ticks TaskManager
 * and deck tasks during a deal or play, and calls CheckGameState once that work has settled, which
 * flags a win or offers to abort when no card can be removed. PauseGame, HomeButton, the Escape
 * key and SaveGameChoose open choice boxes whose callbacks change GameState later, so most
 * transitions happen inside those callbacks. A win passes through Solved, an optional WinAnimation
 * and ShowResults, after which a new deal is set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using CyveTix.Game.UI;
using EldeTo.Gamer;

using ZalveTia;
using CyveTix.Game.Data;
using CardGameSystem.Theme;


namespace CardGameSystem
{
    public class PyramidManager : CardGameSetup
    {
        /// <summary>
        /// Set in InitializeGame and cleared in ReleaseGame; InputToWorldPosition reads it, so it
        /// is null outside that window.
        /// </summary>
        public static PyramidManager Instance { get; private set; }
        /// <summary>
        /// Reads and writes go straight to GameManager.IsChallengeMode, so assigning it here
        /// changes the shared flag itself.
        /// </summary>
        public static bool IsChallengeMode { get { return GameManager.IsChallengeMode; } set { GameManager.IsChallengeMode = value; } }
        #region Visual Properties

        [Header("Visual Properties")]
        public TouchMark TouchMark;
        public HintMark hintMark;
        /// <summary>
        /// Must be true, together with an assigned TouchMark, for CreateTouchMark to spawn
        /// anything.
        /// </summary>
        private bool ShowMark = false;
        /// <summary>
        /// Seconds left before a Solved game moves on to GameWinAnimationStart; ReportWin sets it
        /// to 2 and the Solved case in Update counts it down.
        /// </summary>
        private float GameWinAnimationTimer = 0;
        private Canvas canvas;
        private RectTransform rt;
        /// <summary>
        /// The state to return to when a pause, save or load menu is dismissed with resume or
        /// cancel.
        /// </summary>
        private GameState GameStatePrev;
        #endregion

        #region General Properties of CardGameSetup
        [Header("General Properties")]
        public string homeScene = "CGS_MainScene";
        [RangeWithStep(0.1f, 1, 0.1f)]
        public float TimeScale = 1f;
        [RangeWithStep(0, 50, 5)]
        public int UndoScore = 10;
        #endregion

        /// <summary>
        /// Update sets this whenever tasks or deck tasks still ran this frame; CheckGameState
        /// clears it and only runs its checks when it was set, so the win and no-moves tests run
        /// once after each burst of activity rather than on every idle frame.
        /// </summary>
        private bool HasGameStateChanges = false;
        /// <summary>
        /// Filled by IsGameHavePossibleMoves and read by HintButton; it holds the playable cards
        /// found at the last check.
        /// </summary>
        private List<Card> hintCards = new List<Card>();

        #region Pyramid (Russian Pasiance) Setup
        protected override void ReleaseGame()
        {
            // With Instance cleared, InputToWorldPosition cannot be used until InitializeGame runs
            // again.
            Instance = null;
            CardManager.Clear();
        }

        protected override void InitializeGame()
        {
            Instance = this;
            ThemeManager.Instance.CardFrontScale = Vector3.one;
            ThemeManager.Instance.CardBackScale = Vector3.one;
            // Sends score changes from the shared score manager through AddScore, so each one is
            // also recorded on the undo stack.
            GameScoreManager.AddScore = AddScore;

            // Mathf.Lerp clamps its factor to 0..1, so game speed stays between 0.5 and 2.0; an
            // AnimationSpeed of 0.5 gives 1.25.
            GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);
            // Maps the drag setting onto 10 to 80 pixels of movement before a press counts as a
            // drag; a setting of 0.5 gives 45.
            UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10, 80, GameControlSettings.CardDragThreshold);
            Time.timeScale = TimeScale;

            canvas = GetComponent<Canvas>();
            rt = GetComponent<RectTransform>();

            GameControl.Init(GetComponent<IGameControl>());

            DeckManager.Init();
            GameStateManager.Instance.GameId = GameModeId;
            GameStateManager.Instance.UndoScore = UndoScore;
            // GameId and UndoScore are assigned first so that Reset runs with this mode's values.
            GameStateManager.Instance.Reset();

            GameState = GameState.None;
            this.GameStatePrev = GameState.None;
            // Every Lock component under this object starts hidden.
            HideLocks();

            GameScoreManager.AddScore = AddScore;
            GameState = GameState.None;
            // The first call comes 0.1 s later; WaitInitializer cancels the repeat on its first
            // run, so it loads or deals once.
            InvokeRepeating("WaitInitializer", 0.10f, 0.10f);
        }

        private void HideLocks()
        {
            var locks = GetComponentsInChildren<Lock>();
            foreach (var l in locks)
                l.gameObject.SetActive(false);
        }

        void AddScore(int score)
        {
            // Every change, positive or negative, is added to the total and recorded as its own
            // UndoScoreEntry with the same amount.
            GameStateManager.Instance.Scores += score;
            GameStateManager.Instance.AddUndo(new UndoScoreEntry() { Score = score });
        }

        /// <summary>
        /// Runs once: the repeating invoke is cancelled on its first call. The saved challenge in
        /// challenge mode, else the mode's saved game, is loaded; without one a new deal is set up.
        /// </summary>
        void WaitInitializer()
        {
            // Deck collider sizes are set before any saved cards are placed or a new deck is
            // filled.
            SetupSizeOfDecks();
            CancelInvoke("WaitInitializer");
            if (IsChallengeMode ? GameStateManager.Instance.HasSavedChallengeGame() : GameStateManager.Instance.HasSavedGame())
                LoadSavedGame();
            else
                SetupNewGame();
        }

        /// <summary>
        /// Loads the saved challenge in challenge mode, else the mode's saved game, and deletes it
        /// once it has loaded, so it resumes only once.
        /// </summary>
        void LoadSavedGame()
        {
            // Existing cards are destroyed and a fresh set is created for the loaded state to
            // arrange.
            DeckManager.DestroyCards();
            DeckManager.CreateDealerCards();

            // Challenge games and normal games have separate saves; IsChallengeMode decides which
            // one is read and which one is deleted.
            if (IsChallengeMode ? GameStateManager.Instance.LoadChallengeGame() : GameStateManager.Instance.LoadGame())
            {
                if (IsChallengeMode)
                    GameStateManager.Instance.DeleteSavedChallengeGame(false);
                else
                    GameStateManager.Instance.DeleteSaveGame();
                GameState = GameState.Play;
            }
            else
            {
                // On failure the game waits in Wait until the message box is closed; its callback
                // then sets None.
                GameState = GameState.Wait;
                ZalveTia.MessageBox.Show("LOADING ERROR", "Failed to load saved game state for reason: " + GameStateManager.Instance.ErrorMessage + ". We are repared new deal.", new string[] { "OK" },
                    delegate (int index)
                    {
                        GameState = GameState.None;
                    });
            }
        }

        /// <summary>
        /// Prepares a fresh deck (the day's deal in challenge mode) and waits in WaitDeal without
        /// dealing; RestartGame deals the current deal again at once.
        /// </summary>
        public void SetupNewGame()
        {
            // Control, game state, cards and pending tasks are all reset before the deck is
            // refilled.
            PyramidControl.Instance.RestartGame();
            ResetState();
            DeckManager.DestroyCards();
            TaskManager.Instance.Reset();
            GameStateManager.Instance.Challenge = IsChallengeMode;
            // A challenge fills the deck from GameManager.ChallengeSeed; any other game passes -1.
            Dealer.Instance.FillDeck(IsChallengeMode ? GameManager.ChallengeSeed : -1);
            // In WaitDeal, Update only calls AutoPlayControl.PlayGame when autoplay is in its Play
            // state.
            GameState = GameState.WaitDeal;
        }

        public void RestartGame()
        {
            // Read before ResetState, which clears the seed of the current deal.
            int seed = GameStateManager.Instance.Seed;
            PyramidControl.Instance.RestartGame();
            ResetState();
            DeckManager.DestroyCards();
            TaskManager.Instance.Reset();
            Dealer.Instance.FillDeck(seed);
            GameState = GameState.WaitDeal;
            // Unlike SetupNewGame, the cards are dealt at once.
            Dealer.Instance.DealCards();
        }

        public void StopGame()
        {
            // No win is reported here; Update begins the win sequence once GameWinAnimationTimer
            // is below zero.
            GameState = GameState.Solved;
        }

        public void PauseGame()
        {
            // Only a game in Play can be paused, so Escape or Home pressed while the menu is
            // already open (state Paused) does nothing more.
            if (GameState == GameState.Play)
            {
                // Saved so that resume, cancel or a declined confirmation can put the game back as
                // it was.
                GameStatePrev = GameState;
                GameState = GameState.Paused;
                GameControl.PauseGame();

                if (IsChallengeMode)
                {
                    ChooseBox.Show(ScriptLocalization.DAILY_CHALLENGE, new string[] { ScriptLocalization.ABORT_CHALLENGE, ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESUME_CHALLENGE }, delegate (int index)
                    {
                        // Indices follow the option array: 0 abort, 1 continue later, 2 resume;
                        // any other index also resumes.
                        switch (index)
                        {
                            case 0:
                                // Confirmation boxes are widened to 500 and set back to 400 in
                                // their callback.
                                ChooseBox.Width = 500;
                                ChooseBox.Show(ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.RESUME_GAME }, delegate (int choise)
                                {
                                    ChooseBox.Width = 400;
                                    if (choise == 0)
                                    {
                                        // GameHasLost runs first and picks its scene from
                                        // GameStateManager.Challenge; the mode flag and the saved
                                        // challenge are cleared after it.
                                        CallGameEnded(false);
                                        ReportLost();
                                        GameHasLost(true);
                                        GameManager.IsChallengeMode = false;
                                        GameStateManager.Instance.DeleteSavedChallengeGame(false);
                                    }
                                    else
                                        GameState = GameStatePrev;
                                });
                                break;
                            case 1:
                                // The SaveGame state makes Escape and HomeButton ignore input
                                // until the scene changes.
                                GameState = GameState.SaveGame;
                                GameStateManager.Instance.SaveChallengeGame();
                                // The mode flag is cleared once the challenge is saved; the daily
                                // challenge scene is loaded from the callback of the 2-second
                                // notice.
                                GameManager.IsChallengeMode = false;

                                ZalveTia.NotifyPanel.Color = new Color(0.1f, 0.1f, 0.8f);
                                ZalveTia.NotifyPanel.Show(ScriptLocalization.Game_is_saved + ". " + ScriptLocalization.Wait_a_moment + ".", ZalveTia.NotifyPanel.Position, 2.0f, delegate { UIScene.LoadScene("CGS_DailyChallenge"); });
                                break;
                            case 2:
                                GameState = GameStatePrev;
                                break;
                            default:
                                GameState = GameStatePrev;
                                break;
                        }
                    });
                }
                else
                {
                    ChooseBox.Show(ScriptLocalization.GAME_PAUSED,
                        new string[] { ScriptLocalization.ABORT_GAME, ScriptLocalization.NEW_GAME, ScriptLocalization.SAME_DEAL, ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESUME_GAME },
                        delegate (int index)
                        {
                            // Indices follow the option array: 0 abort, 1 new game, 2 same deal, 3
                            // continue later, 4 resume; any other index resumes.
                            switch (index)
                            {
                                case 0:
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show(ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise)
                                    {
                                        ChooseBox.Width = 400;
                                        if (choise == 0)
                                        {
                                            // Aborting ends the game as lost and leaves the table
                                            // through GameHasLost.
                                            CallGameEnded(false);
                                            ReportLost();
                                            GameHasLost(true);
                                        }
                                        else
                                            GameState = GameStatePrev;
                                    });
                                    break;
                                case 1:
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show(ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise)
                                    {
                                        ChooseBox.Width = 400;
                                        if (choise == 0)
                                        {
                                            CallGameEnded(false);
                                            // The end and new-game events and the loss report all
                                            // happen before SetupNewGame resets state for the next
                                            // deal.
                                            CallOnNewGame(GameModeId);
                                            ReportLost();
                                            SetupNewGame();

                                            ZalveTia.NotifyPanel.Color = new Color(0.8f, 0.1f, 0.1f);
                                            ZalveTia.NotifyPanel.Show(ScriptLocalization.GAME_ABORTED_NOTIFY, ZalveTia.NotifyPanel.Position, 2.0f, delegate { });
                                        }
                                        else
                                            GameState = GameStatePrev;
                                    });
                                    break;
                                case 2:
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show(ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise)
                                    {
                                        ChooseBox.Width = 400;
                                        if (choise == 0)
                                        {
                                            CallGameEnded(false);
                                            CallOnNewGame(GameModeId);
                                            ReportLost();
                                            // The loss is reported first; RestartGame then reads
                                            // the current seed before resetting, so the same deal
                                            // comes back.
                                            RestartGame();

                                            ZalveTia.NotifyPanel.Color = new Color(0.1f, 0.8f, 0.1f);
                                            ZalveTia.NotifyPanel.Show(ScriptLocalization.Restartded_game_with_same_deal + ".", ZalveTia.NotifyPanel.Position, 2.0f, delegate { });
                                        }
                                        else
                                            GameState = GameStatePrev;
                                    });
                                    break;
                                case 3:
                                    GameState = GameState.SaveGame;
                                    // A normal game is saved, then the exit event is raised and
                                    // homeScene is loaded from the callback of the 2-second
                                    // notice.
                                    GameStateManager.Instance.SaveGame();

                                    ZalveTia.NotifyPanel.Color = new Color(0.1f, 0.1f, 0.8f);
                                    ZalveTia.NotifyPanel.Show(ScriptLocalization.Game_is_saved + ". " + ScriptLocalization.Wait_a_moment + ".", ZalveTia.NotifyPanel.Position, 2.0f,
                                        delegate
                                        {
                                            CallOnExitGame(GameModeId, IsChallengeMode);
                                            UIScene.LoadScene(homeScene);
                                        });
                                    break;
                                case 4:
                                    GameState = GameStatePrev;
                                    break;
                                default:
                                    GameState = GameStatePrev;
                                    break;
                            }
                        });
                }
            }
        }

        private void OnGUI()
        {
            // Escape follows the same choices as HomeButton, except that its last branch loads
            // homeScene without releasing decks, playing a sound or raising the exit event.
            Event e = Event.current;
            switch (e.type)
            {
                case EventType.KeyDown:
                    if (e.keyCode == KeyCode.Escape)
                    {
                        e.Use();
                        if (GameState != GameState.SaveGame)
                        {
                            if ((GameState == GameState.Play) || (GameState == GameState.Paused))
                                PauseGame();
                            else if (GameState == GameState.WinAnimation)
                            {
                                if (GameControlSettings.WinAnimation)
                                    GameWinAnimationStop();
                                GameWinShowResult();
                            }
                            else
                                UIScene.LoadScene(homeScene);
                        }
                    }
                    break;
                case EventType.MouseDown:
                    // GUI events measure y from the top, while screen points measure it from the
                    // bottom; on a 1080-pixel-high screen a click at y 100 becomes 980.
                    Vector2 mousePos = new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y);
                    CreateTouchMark(Camera.main.ScreenToWorldPoint(mousePos), true);
                    break;
            }
        }

        /// <summary>
        /// Both branches park the game in Wait and leave the table; a challenge game goes to the
        /// daily challenge scene, any other to homeScene.
        /// </summary>
        private void GameHasLost(bool exit)
        {
            if (GameStateManager.Instance.Challenge)
            {
                GameState = GameState.Wait;
                UIScene.LoadScene("CGS_DailyChallenge");
            }
            else
            {
                GameState = GameState.Wait;
                UIScene.LoadScene(homeScene);
            }
        }

        public void HintButton()
        {
            SoundPlayer.PlaySound("menu");
            // Uses hintCards as left by the last IsGameHavePossibleMoves call; each card gets its
            // own HintMark, parented with its world position kept and set up at scale 1.1.
            foreach (var card in hintCards)
            {
                var markers = Instantiate(hintMark);
                markers.transform.SetParent(card.transform, worldPositionStays: true);
                markers.Setup(card, scale: 1.1f);
            }
        }

        public void UndoButton()
        {
            SoundPlayer.PlaySound("menu");
            // The click sound always plays, but undo runs only when TaskManager is idle and all
            // deck tasks are done.
            if (!TaskManager.Instance.IsBusy && DeckManager.IsDeckTasksDone())
                GameStateManager.Instance.Undo();
        }

        void ShowLoadGameDialog(GameState prevState)
        {
            LoadGameDialog.Show(GameModeId, delegate (int loaded)
            {
                // Only a result of 1 counts as loaded and starts play; any other value restores
                // prevState.
                if (loaded == 1)
                    GameState = GameState.Play;
                else
                    GameState = prevState;
            });
        }

        void SaveGameChoose()
        {
            // The thumbnail is taken before the state changes and the menu opens.
            GameCamera.TakeThumbnail();
            GameStatePrev = GameState;
            GameState = GameState.Paused;

            ChooseBox.Show(new string[] { "LOAD GAME", "SAVE GAME", "CANCEL" }, delegate (int index)
            {
                switch (index)
                {
                    case 0: // LOAD GAME
                        // Loading asks for confirmation only when the menu was opened during Play,
                        // because the running game is then counted as lost.
                        if (GameStatePrev == GameState.Play)
                        {
                            ChooseMessageBox.Show("LOAD GAME", "If you load game during the game play, current game is marked as lost. Do you want to abort current game?", new string[] { "YES", "NO" },
                                delegate (int choice)
                                {
                                    if (choice == 0)
                                    {
                                        ReportLost();
                                        // After SetupNewGame the state is WaitDeal, and
                                        // ShowLoadGameDialog gets that state as its fallback if
                                        // nothing is loaded.
                                        SetupNewGame();
                                        ShowLoadGameDialog(GameState);
                                    }
                                    else
                                        GameState = GameStatePrev;
                                });
                        }
                        else
                        {
                            ShowLoadGameDialog(GameStatePrev);
                        }

                        break;
                    case 1:  // SAVE GAME
                        // Saving is offered only when the menu was opened from Play; any other
                        // state gets an error box and then returns to where it was.
                        if (GameStatePrev == GameState.Play)
                        {
                            SaveGameDialog.Show(GameModeId, delegate (int choise)
                            {
                                GameState = GameStatePrev;
                            });
                        }
                        else
                        {
                            ZalveTia.MessageBox.Show("Save Error", "Can't save the game on this situtation.", new string[] { "OK" },
                                delegate (int bi)
                                {
                                    GameState = GameStatePrev;
                                });
                        }
                        break;
                    default:
                        GameState = GameStatePrev;
                        break;
                }
            });
        }

        public void LoadGameMenu()
        {
            // SaveGameChoose itself sets Paused, so a second call while its menu is open is
            // ignored.
            if (GameState != GameState.Paused)
            {
                SaveGameChoose();
            }
        }
        #endregion

        public void HomeButton()
        {
            // Any running win figure animation is stopped before the state is examined.
            if (FigureAnimator.Instance != null)
                FigureAnimator.Instance.Stop();
            if (GameState != GameState.SaveGame)
            {
                if ((GameState == GameState.Play) || (GameState == GameState.Paused))
                    PauseGame();
                else if (GameState == GameState.WinAnimation)
                {
                    if (GameControlSettings.WinAnimation)
                        GameWinAnimationStop();
                    GameWinShowResult();
                }
                else
                {
                    // In any state other than Play, Paused, WinAnimation or SaveGame, Home
                    // releases the decks, raises the exit event and loads homeScene.
                    DeckManager.Release();
                    SoundPlayer.PlaySound("menu");
                    CardGameSetup.CallOnExitGame(GameModeId, IsChallengeMode);
                    UIScene.LoadScene(homeScene);
                }
            }
        }

        #region Game Over Proccessing: Win, Lose, Show Result
        void GameWinAnimationStart()
        {
            if (GameControlSettings.WinAnimation)
            {
                // With win animation turned off in the settings, the game goes straight to the
                // results dialog.
                CardGameSetup.CallOnGameWinAnimationBegan();
                GameState = GameState.WinAnimation;
            }
            else
            {
                GameWinShowResult();
            }
        }

        void GameWinAnimationStop()
        {
            CardGameSetup.CallOnGameWinAnimationEnded();
        }

        string TimeToString(TimeSpan time)
        {
            // TimeSpan.Minutes is only the minutes part (0 to 59), so hours are dropped: 1:02:05
            // shows as 02:05.
            return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }

        void GameWinShowResult()
        {
            GameState = GameState.ShowResults;
            SoundPlayer.PlaySound("fanfar");
            // The score is padded to five digits, so 42 shows as 00042; closing the dialog with
            // any button sets up a new deal.
            SudokuResultDialog.Show(ScriptLocalization.RESULT, ScriptLocalization.TIME, TimeToString(GameStateManager.Instance.GameTime), ScriptLocalization.SCORE, GameStateManager.Instance.Scores.ToString("00000"),
                delegate (int result)
                {
                    SetupNewGame();
                });
        }

        public void ReportWin()
        {
            GamerService.StopGame();
            // The Solved case in Update waits out these 2 seconds before GameWinAnimationStart.
            GameWinAnimationTimer = 2f;
            GameStateManager.Instance.ReportWin();
            GameStatisticsReporter.Report();
        }

        public void ReportLost()
        {
            GamerService.StopGame();
            GameStateManager.Instance.ReportLost();
            GameStatisticsReporter.Report();
        }
        #endregion

        #region Checking and Analyzing State of Game
        /// <summary>
        /// Collects playable cards into hintCards and returns whether there are any; CheckGameState
        /// uses the result to offer an abort when there are none.
        /// </summary>
        public bool IsGameHavePossibleMoves()
        {
            hintCards.Clear();

            // The top card of DeckP, when that deck has one, always counts as playable, so the
            // game cannot report no moves while DeckP holds cards.
            var deck_p = DeckManager.GetDeckWithName("DeckP");
            if (deck_p.Count > 0)
                hintCards.Add(deck_p.TopCard());

            List<Card> blockCards = new List<Card>();
            foreach (var deck in DeckManager.GetDecks())
            {
                // Open cards are the tops of non-empty decks whose name starts with DeckW or
                // DeckK, provided the deck has no IDeckBlocker or its blocker reports it as free.
                if (deck.name.StartsWith("DeckW") || deck.name.StartsWith("DeckK"))
                {
                    if (deck.Count > 0)
                    {
                        var locked = deck.GetComponent<IDeckBlocker>();
                        if (locked != null)
                        {
                            if (!locked.IsBlocked())
                                blockCards.Add(deck.TopCard());
                        }
                        else
                        {
                            blockCards.Add(deck.TopCard());
                        }
                    }
                }
            }

            // A rank 13 card counts on its own, and each pair whose ranks add up to 13 counts,
            // such as ranks 12 and 1; starting k after i checks every pair once.
            for (int i = 0; i < blockCards.Count; i++)
            {
                var c1 = blockCards[i];
                if (c1.Rank == 13)
                    hintCards.Add(c1);

                for (int k = i + 1; k < blockCards.Count; k++)
                {
                    var c2 = blockCards[k];
                    if (c2.Rank == 13)
                        hintCards.Add(c2);

                    if (c1.Rank + c2.Rank == 13)
                    {
                        hintCards.Add(c1);
                        hintCards.Add(c2);
                    }
                }
            }

            return hintCards.Count > 0;
        }

        bool IsGameSolved()
        {
            // The game counts as solved only when the deck named DeckK1 is empty; no other deck is
            // checked.
            var decks = DeckManager.GetDeckWithName("DeckK1");
            return decks.Count == 0;
        }

        public void CheckGameState()
        {
            if (HasGameStateChanges)
            {
                HasGameStateChanges = false;

                // The win check runs first; a solved game leaves Play, so the no-moves check below
                // is skipped.
                if (GameState == GameState.Play)
                {
                    var solved = IsGameSolved();
                    if (solved)
                    {
                        GameState = GameState.Solved;
                        ReportWin();
                    }
                }

                if (GameState == GameState.Play)
                {
                    var havePosibleMoves = IsGameHavePossibleMoves();
                    if (!havePosibleMoves)
                    {
                        // The previous width is kept and restored in the callback.
                        var oldBoxWidth = ChooseBox.Width;
                        ChooseBox.Width = 500;
                        ChooseBox.Show(ScriptLocalization.NOT_ANY_MOVES, new string[] { ScriptLocalization.ABORT_GAME, ScriptLocalization.RESUME_GAME }, delegate (int index)
                        {
                            ChooseBox.Width = oldBoxWidth;

                            // Only abort acts; resuming leaves the game in Play with the flag
                            // already cleared, so the dialog returns only after further activity.
                            if (index == 0)
                            {
                                CallGameEnded(false);
                                CallOnNewGame(GameModeId);
                                ReportLost();
                                SetupNewGame();

                                // The red colour is set only for this Show call and the previous
                                // colour is put back straight afterwards.
                                var oldColor = ZalveTia.NotifyPanel.Color;
                                ZalveTia.NotifyPanel.Color = new Color(0.8f, 0.1f, 0.1f);
                                var notifyString = ScriptLocalization.Game_is_aborted + ". " + ScriptLocalization.New_deal_is_ready + ".";
                                ZalveTia.NotifyPanel.Show(notifyString, ZalveTia.NotifyPanel.Position, 2.0f, delegate { });
                                ZalveTia.NotifyPanel.Color = oldColor;
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Used by SetupNewGame and RestartGame to clear the game state and the state of every deck
        /// before a deal.
        /// </summary>
        public void ResetState()
        {
            GameStateManager.Instance.Reset();
            DeckManager.ResetState();
        }
        #endregion

        #region Touches

        public Vector3 ToWorldPosition(Vector3 p)
        {
            Vector3 worldPosition = Vector3.zero;
            // Projects a screen point onto the plane of this canvas's RectTransform, as seen by
            // the canvas's world camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, p, canvas.worldCamera, out worldPosition);
            return worldPosition;
        }

        public static Vector3 InputToWorldPosition(Vector3 p)
        {
            // Requires both Instance and Playground.Instance; the world point is then turned into
            // Playground-local coordinates.
            return Playground.Instance.ToLocalPoint(Instance.ToWorldPosition(p));
        }

        bool AcceptTouches()
        {
            // Touches are refused while the dealer is busy or autoplay is running.
            if (Dealer.IsBusy)
                return false;

            if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                return false;

            return true;
        }

        void CreateTouchMark(Vector2 position, bool render = false)
        {
            if (ShowMark && (TouchMark != null) && render)
            {
                Vector3 pos = position;
                // Placed at z -200 with no rotation.
                pos.z = -200f;

                var tp = Instantiate(TouchMark);
                tp.transform.SetPositionAndRotation(pos, Quaternion.identity);
            }
        }
        #endregion

        void SetupSizeOfDecks()
        {
            // Runs only when a GameAreaGrid exists; every deck gets the same collider size.
            if (GameAreaGrid.Instance != null)
                foreach (var d in DeckManager.GetDecks())
                    d.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
        }

        /// <summary>
        /// Works like LoadSavedGame but reads from the chosen slot and deletes nothing afterwards.
        /// </summary>
        public void LoadSaveGameFromSlot()
        {
            DeckManager.DestroyCards();
            DeckManager.CreateDealerCards();

            if (GameStateManager.Instance.LoadGameFromSlot())
            {
                GameState = GameState.Play;
            }
            else
            {
                GameState = GameState.Wait;
                ZalveTia.MessageBox.Show("LOADING ERROR", "Failed to load game from slot for reason: " + GameStateManager.Instance.ErrorMessage + ". We are repared new deal.", new string[] { "OK" },
                    delegate (int index)
                    {
                        GameState = GameState.None;
                    });
            }
        }

        private void Update()
        {
            // Undo needs Play and at least one undo entry; Hint needs Play; Save is off in
            // challenge mode and in the listed states; Home is off during auto-solve, dealing and
            // the Solved countdown.
            ButtonActive.SetState("ButtonUndo", (GameState == GameState.Play) && GameStateManager.Instance.HasUndos);
            ButtonActive.SetState("ButtonHint", (GameState == GameState.Play));
            ButtonActive.SetState("ButtonSave", !IsChallengeMode && (GameState != GameState.WinAnimation) && (GameState != GameState.None) && (GameState != GameState.Deal) && (GameState != GameState.Paused) && (GameState != GameState.AutoSolve) && (GameState != GameState.Solved));
            ButtonActive.SetState("ButtonHome", (GameState != GameState.AutoSolve) && (GameState != GameState.Deal) && (GameState != GameState.Solved));

            switch (GameState)
            {
                case GameState.None:
                    break;
                case GameState.Wait:
                    break;
                case GameState.WaitDeal:
                    if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                        AutoPlayControl.Instance.PlayGame();
                    break;
                case GameState.LoadGame:
                    // Loads the slot, then calls PauseGame: after a successful load the state is
                    // Play, so the pause menu opens at once; after a failure it is Wait, so
                    // PauseGame does nothing.
                    if (GameStateManager.Instance.NeedLoadSlot)
                    {
                        LoadSaveGameFromSlot();
                        PauseGame();
                    }
                    break;
                case GameState.Deal:
                    // Deal and Play tick TaskManager first; deck tasks run only once no task is
                    // busy, and in Play the state check runs only once both are done.
                    if (TaskManager.Instance.IsBusy)
                    {
                        HasGameStateChanges = true;
                        // Task time is frame time multiplied by the game speed factor.
                        TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                    }
                    else
                    {
                        if (!DeckManager.IsDeckTasksDone())
                        {
                            HasGameStateChanges = true;
                            DeckManager.DoDeckTasks();
                        }
                    }
                    break;
                case GameState.Play:
                    if (TaskManager.Instance.IsBusy)
                    {
                        HasGameStateChanges = true;
                        TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                    }
                    else
                    {
                        if (!DeckManager.IsDeckTasksDone())
                        {
                            HasGameStateChanges = true;
                            DeckManager.DoDeckTasks();
                        }
                        else
                        {
                            CheckGameState();
                        }
                    }
                    // The game clock adds frame time in ticks and ignores GameControl.timeScale:
                    // 0.016 s times 10,000,000 ticks per second gives 160,000 ticks.
                    GameStateManager.Instance.GameTime += TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond));
                    break;
                case GameState.Solved:
                    // Counts down the delay that ReportWin started.
                    GameWinAnimationTimer -= Time.deltaTime;
                    if (GameWinAnimationTimer < 0)
                        GameWinAnimationStart();
                    break;
                case GameState.Paused:
                    break;
                case GameState.WinAnimation:
                    // Without a FigureAnimator the cards are removed and the results shown at
                    // once; with one, the results wait until it reports IsDone.
                    if (FigureAnimator.Instance == null)
                    {
                        DeckManager.DestroyCards();
                        CardManager.DeleteCards();
                        GameWinShowResult();
                    }
                    else
                    {
                        if (FigureAnimator.Instance.IsDone())
                        {
                            GameWinAnimationStop();
                            GameWinShowResult();
                        }
                    }
                    break;
            }

            // Decks and cards advance every frame in every state, paused included, at the
            // GameControl.timeScale speed.
            foreach (var d in DeckManager.GetDecks())
                d.UpdateState(Time.deltaTime * GameControl.timeScale);

            CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
        }
    }
}
