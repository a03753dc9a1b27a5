/*
 * Builds the tables of four card games in code from their resources, then plays them by clicking
 * on the screen to check piles, scores, statistics, trials and saves. Each test calls Pyramid,
 * Fifteens, Clock or SpeedTest. These run BeginScene, add piles through Pile, and finish with
 * EndScene, the only place the scene root is activated, so every reference is set before any
 * component wakes. The decks map and the game field are shared by Tap, Settle, Lay and Cards, so a
 * test that builds a second table must clear decks first. Moves go as Tap then Settle: Tap only
 * clicks and runs a few frames, and Settle waits until the game reaches the wanted state with no
 * task left running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardGameSystem;
using CardGameSystem.Theme;
using CardGameSystem.UI;
using CyveTix.Game.Data;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Tasks = CardGameSystem.TaskManager;

namespace Game.Tests
{
    // Pyramid, Fifteens, Clock and Speed Test: each on its table as its scene holds it.
    public class CardGamesTests : EngineTest
    {
        /// <summary>
        /// Prefix of every Resources path loaded here; for example Data + "DeckSetup_" + "52" loads
        /// "CardGame/DeckSetup_52".
        /// </summary>
        const string Data = "CardGame/";

        /// <summary>
        /// Parent of every object a table is built from; it stays inactive from BeginScene until
        /// EndScene so components added under it do not wake before their fields are set.
        /// </summary>
        GameObject root;
        /// <summary>
        /// Piles by name. Pile gives each new deck the map's count as its Id, so Ids run 0, 1, 2 in
        /// creation order. Without decks.Clear() before a second build, the count would stay put as
        /// names are overwritten, and every new deck would get the same Id.
        /// </summary>
        readonly Dictionary<string, Deck> decks = new Dictionary<string, Deck>();
        /// <summary>
        /// The manager of the table built last; Settle and Deal read its GameState.
        /// </summary>
        CardGameSetup game;

        /// <summary>
        /// Adds the component and runs the optional setter on it at once, before the caller gets it
        /// back.
        /// </summary>
        static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (set != null)
                set(c);
            return c;
        }

        GameObject Child(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform, false);
            return go;
        }

        Deck Pile(string name, DeckRuleComparer rules = null)
        {
            // Each pile is a fresh copy of the same deck prefab; only its name, Id and rule
            // comparer differ.
            var deck = Object.Instantiate(Resources.Load<Deck>(Data + "Deck"));
            deck.name = name;
            deck.transform.SetParent(root.transform, false);
            deck.Id = decks.Count;
            // Null unless a comparer is passed; of these tables only Pyramid's stock gets one.
            deck.RuleComparer = rules;
            decks[name] = deck;
            return deck;
        }

        void Piles(int count)
        {
            // Names run one-based from DeckK1 to DeckK<count>, matching the "DeckK" + i lookups in
            // the tests.
            for (int i = 1; i <= count; i++)
                Pile("DeckK" + i);
        }

        // Camera, event system, themes, playground, the named buttons, game time and score.
        void BeginScene()
        {
            Screen.SetResolution(1920, 1080, false);
            // Drains the task manager's work counter one step at a time and then resets it, so
            // work left by an earlier test cannot keep the new table busy.
            while (Tasks.IsWorking)
                Tasks.DecWork();
            Tasks.Instance.Reset();
            // Auto play is switched off so only the test's clicks move cards.
            AutoPlayControl.Instance.State = AutoPlayState.None;
            // Tagged MainCamera so that Camera.main finds it, which Tap and the game manager's
            // canvas both use.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            // The orthographic size is half the visible height in world units, so 540 shows 1080
            // units, matching the 1080-pixel-high screen set above: one unit per pixel.
            Add<Camera>(cam, c => c.orthographicSize = 540f);
            // PointerInput's clicks need an EventSystem in the scene.
            new GameObject("EventSystem", typeof(EventSystem));
            var themes = ThemeManager.Instance;
            // Waits up to 200 frames of 0.1 s, 20 simulated seconds, for the themes; the loop
            // stops as soon as they are ready.
            for (int i = 0; i < 200 && !themes.ThemesAreReady; i++)
                EngineLoop.Frame(0.1f);
            root = new GameObject("Scene");
            // Deactivated before any child is added; EndScene activates it once the whole table is
            // wired.
            root.SetActive(false);
            Add<Playground>(Child("Playground"), p => p.gameObject.AddComponent<RectTransform>());
            foreach (string name in new[] { "ButtonUndo", "ButtonHint", "ButtonSave", "ButtonHome" })
            {
                GameObject button = Child(name);
                button.AddComponent<UnityEngine.UI.Image>();
                button.AddComponent<UnityEngine.UI.Button>();
                Add<ButtonActive>(button, b => b.images = new Sprite[2]);
            }
            // The clock and the score each get their own text component to write into.
            Add<GameTimeClock>(Child("Time"), c => c.textClock = c.gameObject.AddComponent<TextMeshProUGUI>());
            Add<GameStateScore>(Child("Score"), s => s.textScore = s.gameObject.AddComponent<TextMeshProUGUI>());
        }

        // The tableau, the dealer with the game's data, the reporter, and the manager with its control.
        T EndScene<T, TControl>(string id, string setup, Action<TControl> control, Type reporter = null)
            where T : CardGameSetup where TControl : Component
        {
            var tableau = Child("Tableau");
            tableau.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1000f);
            Add<Tableau>(tableau, t =>
            {
                // id picks both the layout asset and the layout name; "Pyramid" gives
                // TableauLayout_Pyramid and Layout_Pyramid.
                t.layouts = new[] { Resources.Load<TableauLayout>(Data + "TableauLayout_" + id) };
                t.LayoutName = "Layout_" + id;
            });
            var dealer = Child("Dealer");
            dealer.AddComponent<AudioSource>();
            Add<Dealer>(dealer, d =>
            {
                d.BasicCard = Resources.Load<Card>(Data + "Card");
                // The dealer deals from DeckP, so every table must create DeckP before calling
                // EndScene, or this lookup throws.
                d.deck = decks["DeckP"];
                // setup is separate from id so SpeedTest can use the "40" deck setup while the
                // other games use "52".
                d.deckSetup = Resources.Load<DeckSetup>(Data + "DeckSetup_" + setup);
                d.DealerData = Resources.Load<DealerData>(Data + "DealerData_" + id);
                d.ShuffleCountMin = 60;
                d.ShuffleCountMax = 120;
            });
            // SolitaireReporter unless a reporter type is given; only SpeedTest passes its own.
            Child("Reporter").AddComponent(reporter ?? typeof(SolitaireReporter));
            var gm = Child("GameManager");
            gm.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            // A world-space canvas drawn by the camera made in BeginScene.
            Add<Canvas>(gm, c => { c.renderMode = RenderMode.WorldSpace; c.worldCamera = Camera.main; });
            // The control goes on before the manager, with the caller's setter filling its deck
            // fields.
            Add(gm, control);
            T manager = Add<T>(gm, m => m.GameModeId = id);
            game = manager;
            // Every component under root wakes only now, with all fields set; one simulated second
            // then lets the table start before the test goes on.
            root.SetActive(true);
            Frames(1f);
            return manager;
        }

        // Pyramid: 28 piles in seven rows, each covered by the two below it; the stock turns to the waste.
        PyramidManager Pyramid()
        {
            BeginScene();
            // The stock's rules: tapped cards turn to the right and cannot be dragged. AutoTarget,
            // set once DeckW exists, sends them to the waste.
            var pack = Add<DeckRuleComparer>(Child("RulesPack"), c => { c.AutoDirection = CardTurnDirection.Right; c.CanBeDragged = false; });
            Pile("DeckP", pack);
            pack.AutoTarget = Pile("DeckW");
            Pile("DeckA");
            Piles(28);
            // Pile n in row r (counting from 0) at place i is covered by the two piles starting at
            // (r+1)(r+2)/2 + i + 1. Pile 1 (r 0, i 0) is covered by piles 2 and 3, pile 3 (r 1, i
            // 1) by 5 and 6, and pile 16 (r 5, i 0) by 22 and 23. Only rows 0 to 5 get blockers,
            // so piles 22 to 28, the bottom row, get none.
            for (int row = 0, n = 1; row < 6; row++)
                for (int i = 0; i <= row; i++, n++)
                {
                    int below = (row + 1) * (row + 2) / 2 + i + 1;
                    Add<DeckBlockedByDecks>(decks["DeckK" + n].gameObject, b => b.Decks = new[] { decks["DeckK" + below], decks["DeckK" + (below + 1)] });
                }
            return EndScene<PyramidManager, PyramidControl>("Pyramid", "52", c => c.CollectionDeck = decks["DeckA"]);
        }

        FifteensManager Fifteens()
        {
            BeginScene();
            Pile("DeckP");
            Pile("DeckA");
            Piles(16);
            return EndScene<FifteensManager, FifteensControl>("Fifteens", "52", c =>
            {
                c.CollectionDeck = decks["DeckA"];
                // GameDecks lists the 16 piles in order, DeckK1 to DeckK16.
                c.GameDecks = Enumerable.Range(1, 16).Select(i => decks["DeckK" + i]).ToArray();
            });
        }

        ClockManager Clock()
        {
            BeginScene();
            Pile("DeckP");
            Pile("DeckA");
            Piles(13);
            return EndScene<ClockManager, ClockControl>("Clock", "52", c => c.CollectionDeck = decks["DeckA"]);
        }

        SpeedTestManager SpeedTest()
        {
            BeginScene();
            Pile("DeckP");
            Pile("DeckA");
            Piles(40);
            // One pile per card of the 40-card setup, with SpeedTestReporter in place of the
            // solitaire reporter.
            return EndScene<SpeedTestManager, SpeedTestControl>("SpeedTest", "40", c => c.CollectionDeck = decks["DeckA"], typeof(SpeedTestReporter));
        }

        // ---------- driving it ----------

        static void Frames(float seconds)
        {
            // Runs the engine for the given simulated time in 0.05 s frames; Frames(1f) is 20
            // frames.
            EngineLoop.Run(seconds, 0.05f);
        }

        void Settle(GameState state = GameState.Play)
        {
            // Tries up to 600 frames of 0.05 s, 30 simulated seconds. The table is settled when
            // the game is in the wanted state, the task manager is idle and every deck task is
            // done. Then 0.3 s more of frames run before the test reads the piles.
            for (float t = 0f; t < 30f; t += 0.05f)
            {
                EngineLoop.Frame(0.05f);
                if (game.GameState == state && !Tasks.Instance.IsBusy && DeckManager.IsDeckTasksDone())
                {
                    Frames(0.3f);
                    return;
                }
            }
            Assert.Fail("table did not settle in " + state + " but is in " + game.GameState);
        }

        // Taps the dealer's deck, which deals the new game.
        void Deal()
        {
            // Only a table waiting for a deal may be dealt; the settle afterwards waits for Play.
            Assert.Equal(GameState.WaitDeal, game.GameState);
            Tap(decks["DeckP"].TopCard());
            Settle();
        }

        static void Tap(Card card)
        {
            // Clicks at the card's screen position and runs 0.1 s without settling, so several
            // taps can land before the game reacts, as a pair needs.
            PointerInput.Click(Camera.main.WorldToScreenPoint(card.transform.position));
            Frames(0.1f);
        }

        void Tap(params string[] cards)
        {
            // Taps in the given order and settles once, to Play, after the last one.
            foreach (string card in cards)
                Tap(Get(card));
            Settle();
        }

        static Card Get(string card)
        {
            // The first letter names the suit and the rest the rank: "S13" is the spade of rank 13
            // and "H1" the heart of rank 1. Any other first letter throws KeyNotFoundException.
            var suits = new Dictionary<char, Suit> { { 'D', Suit.Diamond }, { 'H', Suit.Heart }, { 'C', Suit.Club }, { 'S', Suit.Spade } };
            return CardManager.Get(suits[card[0]], int.Parse(card.Substring(1)));
        }

        static string Name(Card c)
        {
            // The inverse of Get: the first letter of the suit's name plus the rank, so Diamond 9
            // gives "D9".
            return c.Suit.ToString()[0] + c.Rank.ToString();
        }

        string Cards(string deck)
        {
            // The names of the deck's cards joined with spaces in CardList order.
            return string.Join(" ", decks[deck].CardList.Select(Name));
        }

        // Pyramid's piles from the top, its stock, and the collected cards.
        string PyramidTable()
        {
            // One string of all 28 piles, then the stock, then " / " and the collected cards, so
            // two deals can be compared by string equality; the waste DeckW is not in it.
            return string.Join(" ", Enumerable.Range(1, 28).Select(i => Cards("DeckK" + i))) + " " + Cards("DeckP") + " / " + Cards("DeckA");
        }

        // Lays out a position on the dealt table: "DeckK1: D13 S8" puts those cards open, bottom first, in
        // that pile; every other card goes to the pile named by rest.
        void Lay(string rest, params string[] piles)
        {
            // Every deck is emptied first, so the position is laid on an empty table.
            foreach (Deck deck in decks.Values)
                deck.RemoveAllCards();
            var laid = new List<Card>();
            foreach (string spec in piles)
            {
                // Splits "DeckK1: D13 S8" into the deck name and the card list; RemoveEmptyEntries
                // drops the blank left by the space after the colon.
                string[] parts = spec.Split(':');
                foreach (string c in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    // laid records each named card so the loop below leaves it where it was put.
                    laid.Add(Get(c));
                    DeckManager.TakeDealerCardToDeck(Get(c).cardId, CardTurnState.Open, decks[parts[0]].Id);
                }
            }
            // Every card not named goes face down to rest, so the table still holds the whole
            // pack; in Clock, 52 minus the 4 laid cards leaves 48 in DeckA.
            foreach (Card card in CardManager.GetCards().Except(laid))
                DeckManager.TakeDealerCardToDeck(card.cardId, CardTurnState.Close, decks[rest].Id);
            // Each deck rearranges its cards for the new contents before 0.5 s of frames run.
            foreach (Deck deck in decks.Values)
                deck.ResetShape();
            Frames(0.5f);
        }

        // Presses a button of the open choice box, or the OK of the result dialog.
        static void Choose(int index)
        {
            // Half a second lets the box appear. Buttons are ordered by their sibling index, so 0
            // is the first button in the hierarchy, and an index past the end throws.
            Frames(0.5f);
            PointerInput.Click(Object.FindObjectsOfType<ChooseBoxButton>().OrderBy(b => b.transform.GetSiblingIndex()).ElementAt(index).gameObject);
            Frames(1f);
        }

        static string Close(SudokuResultDialog result)
        {
            // Both values are read before the OK click takes the dialog away; the right value is
            // the second word, which the Clock test parses as the score.
            string values = result.textLValue.text + " " + result.textRValue.text;
            PointerInput.Click(result.transform.Find("OK").gameObject);
            Frames(1f);
            return values;
        }

        static int Score()
        {
            // The score the tests expect from the game time: 10000 less 100 per second played,
            // kept between 0 and 10000. At 12.5 s that is 8750; from 100 s on it is 0.
            return (int)Mathf.Clamp(10000f - (float)GameStateManager.Instance.GameTime.TotalSeconds * 100f, 0f, 10000f);
        }

        static string BoxTitle()
        {
            // The open choice box's title, which is its first text in hierarchy order.
            return Object.FindObjectOfType<ChooseBox>().GetComponentsInChildren<TMP_Text>().First().text;
        }

        // ---------- jobs ----------

        [Fact]
        public void PyramidPairsFreeCardsToThirteenAndIsWonWhenTheTopIsCleared()
        {
            var pyramid = Pyramid();
            Deal();
            // After the deal every pile's top is face up, and the stock holds 52 - 28 = 24 cards.
            Assert.All(Enumerable.Range(1, 28), i => Assert.Equal(CardTurnState.Open, decks["DeckK" + i].TopCard().State));
            Assert.Equal(24, decks["DeckP"].Count);
            Card turned = decks["DeckP"].TopCard();
            // One tap on the stock turns its top card face up onto the waste, through the stock
            // rules' AutoTarget.
            Tap(turned);
            Settle();
            Assert.Same(turned, decks["DeckW"].TopCard());
            Assert.Equal(CardTurnState.Open, turned.State);

            // H6 at the apex, S13 in pile 3, D9 in bottom pile 28 and S7 on the waste; all other
            // cards lie closed in the stock. Piles 2, 5 and 6 are empty, so S13 is free while H6
            // is still covered by pile 3.
            Lay("DeckP", "DeckK1: H6", "DeckK3: S13", "DeckK28: D9", "DeckW: S7");
            // H6 is blocked, so tapping it does not select it.
            Tap("H6");
            Assert.False(Get("H6").Selected);
            // A king alone goes to the collection; undo then puts it back in pile 3.
            Tap("S13");
            Assert.Equal("S13", Cards("DeckA"));
            pyramid.UndoButton();
            Settle();
            Assert.Equal("S13", Cards("DeckK3"));
            Tap("S13");
            // 6 + 9 = 15 is not 13, so both cards stay.
            Tap("H6", "D9");
            Assert.Equal("H6", Cards("DeckK1"));
            Assert.Equal("D9", Cards("DeckK28"));
            // The tap on S7 clears D9's selection; S7 then pairs with H6, 7 + 6 = 13, which clears
            // the apex and wins.
            Tap("S7");
            Assert.False(Get("D9").Selected);
            Tap(Get("H6"));
            Settle(GameState.ShowResults);
            int score = GameStateManager.Instance.Scores;
            // Taken at the win, a frame before the game clock stops.
            Assert.InRange(score, Score(), Score() + 5);
            // The Score() + 5 above is one 0.05 s frame at 100 points a second; this range keeps
            // the score off both clamped ends, 0 and 10000.
            Assert.InRange(score, 1, 9999);
            // The result dialog ends with the score padded to five digits; 8750 shows as "08750".
            Assert.EndsWith(score.ToString("00000"), Close(Object.FindObjectOfType<SudokuResultDialog>()));
            // Closing the result leaves a new table waiting for a deal, with all 52 cards back in
            // the stock.
            Assert.Equal(GameState.WaitDeal, pyramid.GameState);
            Assert.Equal(52, decks["DeckP"].Count);
        }

        [Fact]
        public void FifteensTakesSetsOfFifteenOrFourOfAKindAndTheTrialEndsAfterTheGame()
        {
            Fifteens();
            // The key must already hold 0; if it were missing, GetInt would return the default 1
            // and this would fail.
            Assert.Equal(0, PlayerPrefs.GetInt("Trials.Fifteens", 1));
            Deal();
            // 52 cards over 16 piles: the first four take 4 each and the other twelve 3 each, 16 +
            // 36 = 52, leaving the dealer's deck empty.
            Assert.All(Enumerable.Range(1, 16), i => Assert.Equal(i <= 4 ? 4 : 3, decks["DeckK" + i].Count));
            Assert.Equal(0, decks["DeckP"].Count);

            // Six cards are laid open, and the other 46 go to the collection.
            Lay("DeckA", "DeckK1: C13 S7", "DeckK2: D13 H8", "DeckK3: H13", "DeckK4: S13");
            // S7 and H13 make 20, so nothing is taken and the collection stays at 46.
            Tap("S7", "H13");
            Assert.Equal(46, decks["DeckA"].Count);
            // The count reaches 48 with only C13 left in pile 1, so the two cards taken are S7 and
            // H8, 7 + 8 = 15.
            Tap("H13", "H8");
            Assert.Equal(48, decks["DeckA"].Count);
            Assert.Equal("C13", Cards("DeckK1"));
            // The four kings make four of a kind; they are the last 4 cards, so the game is solved
            // with 52 collected.
            foreach (string king in new[] { "C13", "D13", "H13", "S13" })
                Tap(Get(king));
            Settle(GameState.Solved);
            Assert.Equal(52, decks["DeckA"].Count);

            Close(Object.FindObjectOfType<SudokuResultDialog>());
            // Closing the result opens the trial-ended box while the game stays Solved; its first
            // button loads the main scene.
            Assert.Equal(ScriptLocalization.TRIAL_ENDED, BoxTitle());
            Assert.Equal(GameState.Solved, game.GameState);
            Choose(0);
            Assert.Equal("CGS_MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ClockTakesTheSameSets_OffersANewGameWithNoSetLeft_AndIsRefusedOnceTheTrialIsUsed()
        {
            Clock();
            Deal();
            // 13 piles of 4 hold all 52 cards.
            Assert.All(Enumerable.Range(1, 13), i => Assert.Equal(4, decks["DeckK" + i].Count));
            Lay("DeckA", "DeckK1: S2", "DeckK2: H4", "DeckK3: D9", "DeckK4: C10");
            // 2 + 10 + 9 = 21 takes nothing, so the collection keeps the 48 cards that were not
            // laid.
            Tap("S2", "C10", "D9");
            Assert.Equal(48, decks["DeckA"].Count);
            // The count rises by 3 to 51 and C10 stays, so S2, D9 and H4 were taken: 2 + 9 + 4 =
            // 15.
            Tap("C10", "H4");
            Assert.Equal(51, decks["DeckA"].Count);
            Assert.Equal("C10", Cards("DeckK4"));

            // C10 alone cannot make a set, so the no-moves box opens by itself; its first button
            // leads on to the trial-ended box.
            Assert.Equal(ScriptLocalization.NOT_ANY_MOVES, BoxTitle());
            Choose(0);
            Assert.Equal(ScriptLocalization.TRIAL_ENDED, BoxTitle());
            Choose(0);
            Assert.Equal("CGS_MainScene", SceneManager.GetActiveScene().name);
            // decks is cleared so the rebuilt table's Ids start again at 0.
            decks.Clear();
            Clock();
            // With the trial used, the rebuilt table is refused: the box shows at once, the game
            // stays None and nothing is dealt into DeckP.
            Assert.Equal(ScriptLocalization.TRIAL_ENDED, BoxTitle());
            Assert.Equal(GameState.None, game.GameState);
            Assert.Equal(0, decks["DeckP"].Count);
        }

        [Fact]
        public void ClockIsWonWhenAllCardsAreCollected_ShowsTheTimeAndScore_AndReportsTheGame()
        {
            var clock = Clock();
            Deal();
            clock.HomeButton();
            // The second button of the box opened by the home button leaves the game running, as
            // the win below needs.
            Choose(1);
            // The mode's count of deals played is read before the win, so the test can check that
            // it rises by one.
            var played = GameSystem.GetModeWithId("Clock").GetStatisticsValueData("Mode_DealsPlayed");
            double before = played.GetDoubleValue();
            // S2 + H4 + D9 = 15 are the only open cards; the other 49 wait in the collection.
            Lay("DeckA", "DeckK1: S2", "DeckK2: H4", "DeckK3: D9");
            foreach (string card in new[] { "S2", "D9", "H4" })
                Tap(Get(card));
            Settle(GameState.Solved);
            Assert.Equal(52, decks["DeckA"].Count);
            // The clock stops with the game: the score no longer runs down (shown a frame before it stops).
            int score = GameStateManager.Instance.Scores;
            Frames(1f);
            Assert.Equal(score, GameStateManager.Instance.Scores);
            // The dialog's right value must be at least the score and 1, and at most 10 above the
            // score and 9999.
            Assert.InRange(int.Parse(Close(Object.FindObjectOfType<SudokuResultDialog>()).Split(' ')[1]), Math.Max(score, 1), Math.Min(score + 10, 9999));
            Assert.Equal(before + 1, played.GetDoubleValue());
            Assert.Equal(ScriptLocalization.TRIAL_ENDED, BoxTitle());
        }

        [Fact]
        public void PyramidDealsTheChallengeOfTheDay_AndSameDealLaysOutTheSameCardsAgain()
        {
            // The challenge flag is static, so the finally block sets it back for the tests that
            // follow.
            GameManager.IsChallengeMode = true;
            try
            {
                // The same seed must give the same table after a new setup, and another day's seed
                // a different one.
                GameManager.ChallengeSeed = GameUtil.DateTimeToSeed(new DateTime(2020, 2, 10));
                var pyramid = Pyramid();
                Deal();
                Assert.True(GameStateManager.Instance.Challenge);
                string day = PyramidTable();
                // SetupNewGame returns the table to WaitDeal so Deal can run again.
                pyramid.SetupNewGame();
                Deal();
                Assert.Equal(day, PyramidTable());
                GameManager.ChallengeSeed = GameUtil.DateTimeToSeed(new DateTime(2020, 2, 11));
                pyramid.SetupNewGame();
                Deal();
                Assert.NotEqual(day, PyramidTable());

                GameManager.IsChallengeMode = false;
                pyramid.SetupNewGame();
                Deal();
                Assert.False(GameStateManager.Instance.Challenge);
                string deal = PyramidTable();
                pyramid.PauseGame();                            // as the home button and the back key do
                Assert.Equal(ScriptLocalization.GAME_PAUSED, BoxTitle());
                Choose(2);                                      // SAME DEAL, then OK
                Choose(0);
                Settle();
                // SAME DEAL lays the cards of the deal read before the pause again.
                Assert.Equal(deal, PyramidTable());
            }
            finally
            {
                GameManager.IsChallengeMode = false;
            }
        }

        [Fact]
        public void PyramidContinuedLaterOpensTheSavedGameAgain_AndTheSavedChallengeInChallengeMode()
        {
            var pyramid = Pyramid();
            Deal();
            // Takes a king or a pair of 13 from the free cards, turning the pack until one shows.
            for (Card[] taken = null; taken == null; Settle())
            {
                // The free cards: tops of the bottom row, piles 22 to 28, which nothing covers,
                // plus the waste's top. Empty piles give null and are dropped.
                var free = Enumerable.Range(22, 7).Select(i => decks["DeckK" + i].TopCard()).Append(decks["DeckW"].TopCard()).Where(c => c != null).ToList();
                // A king alone is tried first, then the first pair of ranks summing to 13; a card
                // cannot pair with itself because no rank is 6.5. With neither, the stock's top is
                // tapped, and the loop settles and looks again.
                taken = free.Where(c => c.Rank == 13).Select(c => new[] { c }).Concat(from a in free from b in free where a.Rank + b.Rank == 13 select new[] { a, b }).FirstOrDefault();
                foreach (Card card in taken ?? new[] { decks["DeckP"].TopCard() })
                    Tap(card);
            }
            Assert.NotEqual(0, decks["DeckA"].Count);
            string table = PyramidTable();
            pyramid.PauseGame();                                // as the home button and the back key do
            Choose(3);                                          // CONTINUE LATER
            Frames(3f);
            // The save exists after the paused game is continued later.
            Assert.True(GameStateManager.Instance.HasSavedGame("Pyramid"));
            decks.Clear();
            // Rebuilding the table opens the saved game in Play without a deal, with the same
            // cards, and the save is used up.
            Pyramid();
            Assert.Equal(GameState.Play, game.GameState);
            Assert.Equal(table, PyramidTable());
            Assert.False(GameStateManager.Instance.HasSavedGame("Pyramid"));
            // Leaving to the select scene ends this table before the challenge part begins.
            SceneManager.LoadScene("SelectGame");
            Frames(0.1f);

            GameManager.IsChallengeMode = true;
            try
            {
                GameManager.ChallengeSeed = GameUtil.DateTimeToSeed(new DateTime(2020, 2, 10));
                decks.Clear();
                pyramid = Pyramid();
                Deal();
                table = PyramidTable();
                pyramid.PauseGame();
                Assert.Equal(ScriptLocalization.DAILY_CHALLENGE, BoxTitle());
                Choose(1);                                      // CONTINUE LATER
                Frames(3f);
                Assert.Equal("CGS_DailyChallenge", SceneManager.GetActiveScene().name);
                // The calendar's resume, after a new start of the app.
                GameManager.IsChallengeMode = true;
                GameManager.ChallengeSeed = 0;
                decks.Clear();
                Pyramid();
                Assert.Equal(GameState.Play, game.GameState);
                Assert.Equal(table, PyramidTable());
                Assert.True(GameStateManager.Instance.Challenge);
                // The saved challenge is used up on resume, like the plain save above.
                Assert.False(GameStateManager.Instance.HasSavedChallengeGame());
            }
            finally
            {
                GameManager.IsChallengeMode = false;
            }
        }

        [Fact]
        public void SpeedTestCollectsEachSuitAceToTenAndReportsTheTime()
        {
            SpeedTest();
            Deal();
            // The 40-card setup puts one card on each of the 40 piles.
            Assert.All(Enumerable.Range(1, 40), i => Assert.Equal(1, decks["DeckK" + i].Count));
            var played = GameSystem.GetModeWithId("SpeedTest").GetStatisticsValueData("Mode_DealsPlayed");
            double before = played.GetDoubleValue();
            // H2 and D2 come before their aces and stay; only H1 reaches the collection.
            Tap("H2", "H1", "D2");
            Assert.Equal("H1", Cards("DeckA"));
            // Each suit then runs from its ace to 10, hearts from 2 since H1 is already in: 9 + 10
            // + 10 + 10 = 39 taps, making 40 with the ace.
            foreach (char suit in "HDCS")
                for (int rank = suit == 'H' ? 2 : 1; rank <= 10; rank++)
                {
                    // Each card lands before the next tap: a card in flight lies above the table and takes the tap.
                    Tap(Get(suit.ToString() + rank));
                    Frames(0.3f);
                }
            Settle(GameState.Solved);
            Assert.Equal(40, decks["DeckA"].Count);
            int score = GameStateManager.Instance.Scores;
            // Here the score must equal Score() exactly, unlike the range in the Pyramid test.
            Assert.Equal(Score(), score);
            Close(Object.FindObjectOfType<SudokuResultDialog>());
            Assert.Equal(before + 1, played.GetDoubleValue());
            // The mode's Mode_Score statistic holds this game's score.
            Assert.Equal(score, GameSystem.GetModeWithId("SpeedTest").GetStatisticsValueData("Mode_Score").GetDoubleValue());
            Assert.Equal(ScriptLocalization.TRIAL_ENDED, BoxTitle());
            Choose(0);
            Assert.Equal("CGS_MainScene", SceneManager.GetActiveScene().name);
        }
    }
}
