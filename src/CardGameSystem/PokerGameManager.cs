/*
 * Runs one video-poker table scene: InitializeGame sets the singleton, timing, drag threshold and
 * decks, then a one-shot repeating invoke sizes deck colliders and starts a game in the WaitDeal
 * state. Update drives a per-frame state machine: in Deal and Play it advances the task queue
 * first and deck tasks only once that queue is idle, and Play alone accumulates game time. Every
 * frame, decks and cards animate with the scaled delta. The bet is kept in PlayerPrefs and clamped
 * to 1–5; bet button i and price panel i both stand for a bet of i + 1.
 */
using CardGameSystem.Theme;
using CyveTix.Game;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardGameSystem
{
	public class PokerGameManager : CardGameSetup
	{
		// General Properties
		[Header("General Properties")]
		public string homeScene = "CGS_MainScene";
		/// <summary>
		/// Applied to Time.timeScale once, in InitializeGame.
		/// </summary>
		[RangeWithStep(0.1f, 1.0f, 0.1f)] public float TimeScale = 1.0f;

		// Visual Properties
		[Header("Visual Properties")]
		public TouchMark TouchMark;
		public HintMark hintMark;

		// Game Info
		[Header("Game Info")]
		public TMPro.TextMeshProUGUI textWin;
		public TextBlink textInfo;

		public RectTransform selectionPanel;
		/// <summary>
		/// Indexed by bet - 1, so bets 1 to 5 need five entries.
		/// </summary>
		public RectTransform[] pricePanels;

		public BetButton[] betButtons;

		// Game state
		public int wins;

		/// <summary>
		/// Index 0 colors a running total of zero or more, index 1 a negative total.
		/// </summary>
		public Color[] winColors = new Color[2];

		// Properties
		public static PokerGameManager Instance { get; private set; }
		public int bet
		{
			// Defaults to 1 when nothing is saved; the setter clamps, so 7 is stored as 5 and 0 as
			// 1.
			get { return PlayerPrefs.GetInt("VideoPokerBet", 1); }
			set { PlayerPrefs.SetInt("VideoPokerBet", Mathf.Clamp(value, 1, 5)); }
		}

		// Fields
		bool ShowMark;

		Canvas canvas;
		RectTransform rt;

		bool HasGameStateChanges;

		protected override void ReleaseGame()
		{
			Instance = null;

			CardManager.Clear();
		}

		protected override void InitializeGame()
		{
			Instance = this;

			ThemeManager.Instance.CardFrontScale = Vector3.one;
			ThemeManager.Instance.CardBackScale = Vector3.one;

			// Lerp clamps its factor to 0–1, so speed stays within 0.5–2.0 and drag within 10–80
			// px; a setting of 0.5 gives 1.25 and 45.
			GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);
			EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10.0f, 80.0f, GameControlSettings.CardDragThreshold);
			Time.timeScale = TimeScale;

			canvas = GetComponent<Canvas>();
			rt = GetComponent<RectTransform>();

			DeckManager.Init();

			GameState = GameState.None;

			// WaitInitializer cancels its own repeat, so it runs once, 0.1 s after start.
			InvokeRepeating("WaitInitializer", 0.1f, 0.1f);

			// Restores the highlight and selection panel for the saved bet before the first deal.
			SetBetButtons(bet - 1);
			SetBetSelection();

			// Adding zero only refreshes the win text and its color.
			AddWin(0);
		}

		void WaitInitializer()
		{
			SetupSizeOfDecks();

			CancelInvoke("WaitInitializer");

			SetupNewGame();
		}

		void SetupNewGame()
		{
			ResetState();

			DeckManager.DestroyCards();

			TaskManager.Instance.Reset();

			PokerDealer.Instance.FillDeck(-1);

			GameStateManager.Instance.Reset();

			// While in WaitDeal, Update resets the game state each frame and lets autoplay begin a
			// game.
			GameState = GameState.WaitDeal;
		}

		// Callbacks
		public void HomeButton()
		{
			SoundPlayer.PlaySound(SoundID.MenuButton, 1.0f);

			CallOnExitGame(GameModeId, false);

			UIScene.LoadScene(homeScene);
		}

		public void ReportWin()
		{
			EldeTo.Gamer.GamerService.StopGame();
			GameStateManager.Instance.ReportWin();
		}

		public void ReportLost()
		{
			EldeTo.Gamer.GamerService.StopGame();
			GameStateManager.Instance.ReportLost();
		}

		public void CheckGameState()
		{
			// Update sets this flag on frames where tasks ran; it is cleared here once nothing is
			// pending.
			if (HasGameStateChanges)
				HasGameStateChanges = false;
		}

		public void ResetState()
		{
			GameStateManager.Instance.GameId = GameModeId;
			GameStateManager.Instance.Reset();
			DeckManager.ResetState();
		}

		public Vector3 ToWorldPosition(Vector3 p)
		{
			Vector3 result = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, p, canvas.worldCamera, out result);

			return result;
		}

		public static Vector3 InputToWorldPosition(Vector3 p)
		{
			// Needs Instance, which exists only between InitializeGame and ReleaseGame.
			return Playground.Instance.ToLocalPoint(Instance.ToWorldPosition(p));
		}

		// Helpers
		bool AcceptTouches()
		{
			// Input is refused while the dealer is busy or autoplay is playing.
			if (PokerDealer.IsBusy)
				return false;

			if (AutoPlayControl.Instance.State == AutoPlayState.Play)
				return false;

			return true;
		}

		void CreateTouchMark(Vector2 position, bool render = false)
		{
			// A mark appears only when all three conditions hold, at a fixed depth of -200.
			if (ShowMark && TouchMark != null && render)
			{
				Vector3 p = position;
				p.z = -200.0f;

				TouchMark tm = Instantiate(TouchMark);
				tm.transform.SetPositionAndRotation(p, Quaternion.identity);
			}
		}

		public HintMark CreateHintMark(Transform parent)
		{
			HintMark o = Instantiate(hintMark, parent);
			o.transform.localPosition = Vector3.zero;
			o.transform.localRotation = Quaternion.identity;
			o.Setup(1.0f);
			return o;
		}

		void SetupSizeOfDecks()
		{
			// Without a grid, deck colliders keep their current size.
			if (GameAreaGrid.Instance != null)
			{
				foreach (Deck o in DeckManager.GetDecks())
					o.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
			}
		}

		void Update()
		{
			// The home button is disabled during auto-solve, dealing and the solved state.
			ButtonActive.SetState("ButtonHome", GameState != GameState.AutoSolve && GameState != GameState.Deal && GameState != GameState.Solved);

			switch (GameState)
			{
				case GameState.None:
					break;

				case GameState.Wait:
					break;

				case GameState.WaitDeal:
					{
						GameStateManager.Instance.Reset();

						if (AutoPlayControl.Instance.State == AutoPlayState.Play)
							AutoPlayControl.Instance.PlayGame();
					}
					break;

				case GameState.LoadGame:
					break;

				case GameState.Deal:
					// Deck tasks run only after the task queue is idle, so queued animations
					// finish first.
					if (TaskManager.Instance.IsBusy)
					{
						HasGameStateChanges = true;
						TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
					}
					else if (!DeckManager.IsDeckTasksDone())
					{
						HasGameStateChanges = true;
						DeckManager.DoDeckTasks();
					}
					break;

				case GameState.Play:
					if (TaskManager.Instance.IsBusy)
					{
						HasGameStateChanges = true;
						TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
					}
					else if (!DeckManager.IsDeckTasksDone())
					{
						HasGameStateChanges = true;
						DeckManager.DoDeckTasks();
					}
					else
					{
						CheckGameState();
					}

					// Uses Time.deltaTime without GameControl.timeScale, so game time ignores
					// animation speed but still follows Time.timeScale.
					GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
					break;

				case GameState.Solved:
					break;

				case GameState.Paused:
					break;
			}

			// Runs in every state, including Paused, so cards keep animating.
			foreach (Deck o in DeckManager.GetDecks())
				o.UpdateState(Time.deltaTime * GameControl.timeScale);

			CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
		}

		void SetBetButtons(int activeButton)
		{
			// All buttons are switched off first, so only the chosen one stays lit.
			for (int i = 0; i < betButtons.Length; i++)
				betButtons[i].SetState(false);

			if (betButtons[activeButton] != null)
				betButtons[activeButton].SetState(true);
		}

		public void BetOne()
		{
			// The bet cannot change while PokerControl disallows it; the button, sound and saved
			// bet stay as they are.
			if (PokerControl.Instance.CanChangeBet())
			{
				SetBetButtons(0);

				SoundPlayer.PlaySound("menu", 1.0f);
				bet = 1;
				SetBetSelection();
			}
		}

		public void BetTwo()
		{
			if (PokerControl.Instance.CanChangeBet())
			{
				SetBetButtons(1);

				SoundPlayer.PlaySound("menu", 1.0f);
				bet = 2;
				SetBetSelection();
			}
		}

		public void BetThree()
		{
			if (PokerControl.Instance.CanChangeBet())
			{
				SetBetButtons(2);

				SoundPlayer.PlaySound("menu", 1.0f);
				bet = 3;
				SetBetSelection();
			}
		}

		public void BetFour()
		{
			if (PokerControl.Instance.CanChangeBet())
			{
				SetBetButtons(3);

				SoundPlayer.PlaySound("menu", 1.0f);
				bet = 4;
				SetBetSelection();
			}
		}

		public void BetFive()
		{
			if (PokerControl.Instance.CanChangeBet())
			{
				SetBetButtons(4);

				SoundPlayer.PlaySound("menu", 1.0f);
				bet = 5;
				SetBetSelection();
			}
		}

		public void AddWin(int coins)
		{
			MoneyManager.Instance.Money += coins;

			wins += coins;
			// Shows "+12" for 12, "-7" for -7 and "0" for zero.
			textWin.text = wins.ToString("+#;-#;0");
			textWin.color = wins >= 0 ? winColors[0] : winColors[1];
		}

		private void SetBetSelection()
		{
			// A bet of 3 selects pricePanels[2].
			RectTransform rtp = pricePanels[bet - 1];

			// Copies every layout field, so the selection panel covers the price panel exactly.
			selectionPanel.localPosition = rtp.localPosition;
			selectionPanel.sizeDelta = rtp.sizeDelta;
			selectionPanel.anchoredPosition = rtp.anchoredPosition;
			selectionPanel.anchorMin = rtp.anchorMin;
			selectionPanel.anchorMax = rtp.anchorMax;
			selectionPanel.offsetMin = rtp.offsetMin;
			selectionPanel.offsetMax = rtp.offsetMax;
		}

		public void ShowInfo(string msg, float t)
		{
			textInfo.Show(msg, t);
		}
	}
}
