using System;
using System.Collections.Generic;
using System.Linq;
using CardGameSystem;
using CardGameSystem.Theme;
using CyveTix.Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;
using Tasks = CardGameSystem.TaskManager;

namespace Game.Tests
{
    public class CardEngineTests : EngineTest
    {
        const string Data = "CardGame/";

        // ---------- the table, built as a solitaire scene holds it ----------

        GameObject root;
        readonly Dictionary<string, Deck> decks = new Dictionary<string, Deck>();
        GameManager game;
        Dealer dealer;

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

        // A rule holder: the rule components of a kind of pile, shared by the piles through their comparer.
        DeckRuleComparer Rules(string name, Action<GameObject> rules, Action<DeckRuleComparer> set = null)
        {
            GameObject go = Child(name);
            rules(go);
            return Add(go, set);
        }

        Deck Pile(string name, DeckRuleComparer rules, Action<GameObject> own = null)
        {
            var deck = Object.Instantiate(Resources.Load<Deck>(Data + "Deck"));
            deck.name = name;
            deck.transform.SetParent(root.transform, false);
            deck.Id = decks.Count;
            deck.RuleComparer = rules;
            decks[name] = deck;
            if (own != null)
                own(deck.gameObject);
            return deck;
        }

        DeckGroup Group(string name, string data)
        {
            return Add<DeckGroup>(Child(name), g => g.GroupData = Resources.Load<DeckGroupData>(Data + "DeckGroupData_" + data));
        }

        Deck[] Named(params string[] names)
        {
            return names.Select(n => decks[n]).ToArray();
        }

        static string[] Names(string prefix, int count)
        {
            return Enumerable.Range(1, count).Select(i => prefix + i).ToArray();
        }

        static HandRuleBasicGame TakeRun(GameObject go, SuitOrder suits, RankOrder ranks, int atOnce = -1, bool onlyTop = false)
        {
            return Add<HandRuleBasicGame>(go, h =>
            {
                h.emptyCells = new string[0];
                h.OnlyOnTop = onlyTop;
                h.HowManyCardsAtOnce = atOnce;
                h.suitOrder = suits;
                h.rankOrder = ranks;
            });
        }

        static DeckRuleBasicGame Build(GameObject go, int startRank, SuitOrder suits, RankOrder ranks, int atOnce, int max)
        {
            return Add<DeckRuleBasicGame>(go, r =>
            {
                r.RankStartWith = startRank;
                r.suitOrder = suits;
                r.rankOrder = ranks;
                r.HowManyCardsAtOnce = atOnce;
                r.MaxCount = max;
            });
        }

        // Camera, event system, playground and themes: what every card scene holds before its table.
        void BeginScene()
        {
            Screen.SetResolution(1920, 1080, false);
            while (Tasks.IsWorking)
                Tasks.DecWork();
            Tasks.Instance.Reset();
            AutoPlayControl.Instance.State = AutoPlayState.None;
            GameManager.AutoPlay = false;
            GameManager.IsChallengeMode = false;
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            Add<Camera>(cam, c => c.orthographicSize = 540f);
            new GameObject("EventSystem", typeof(EventSystem));
            var themes = ThemeManager.Instance;
            for (int i = 0; i < 200 && !themes.ThemesAreReady; i++)
                EngineLoop.Frame(0.1f);
            Assert.True(themes.ThemesAreReady);
            root = new GameObject("Scene");
            root.SetActive(false);
            var playground = Child("Playground");
            playground.AddComponent<RectTransform>();
            Add<Playground>(playground);
        }

        // The game manager with its control, the tableau and the dealer; the scene comes alive here.
        void EndScene(string modeId, string data, int shuffle = 60)
        {
            var tableau = Child("Tableau");
            tableau.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1000f);
            Add<Tableau>(tableau, t =>
            {
                t.layouts = new[] { Resources.Load<TableauLayout>(Data + "TableauLayout_" + data) };
                t.LayoutName = "Layout_" + data;
            });
            var dealerObject = Child("Dealer");
            dealerObject.AddComponent<AudioSource>();
            dealer = Add<Dealer>(dealerObject, d =>
            {
                d.BasicCard = Resources.Load<Card>(Data + "Card");
                d.deck = decks["DeckP"];
                d.deckSetup = Resources.Load<DeckSetup>(Data + "DeckSetup_52");
                d.DealerData = Resources.Load<DealerData>(Data + "DealerData_" + data);
                d.ShuffleCountMin = shuffle;
                d.ShuffleCountMax = shuffle * 2;
            });
            Add<SolitaireReporter>(Child("Reporter"));
            Add<FigureAnimator>(Child("WinAnimation"), f =>
            {
                f.controllers = new[] { Resources.Load<FigurePath.FigureController2D>(Data + "FigureCircle") };
                f.Curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
                f.PathAnimationCount = 1;
                f.cardSpritePrefab = Resources.Load<CardSprite>(Data + "CardSprite");
                f.winSoundPrefab = Resources.Load<WinSound>(Data + "WinSound");
            });
            var gm = Child("GameManager");
            gm.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            Add<Canvas>(gm, c => { c.renderMode = RenderMode.WorldSpace; c.worldCamera = Camera.main; });
            Add<SolitaireControl>(gm, s =>
            {
                var linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
                s.SearchCorrectDeck = true;
                s.SearchDeckDistance = 150f;
                s.PickRotationEffect = true;
                s.PickAngle = 10f;
                s.PickRotationCurve = linear;
                typeof(SolitaireControl).GetField("touchMoveCurve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, linear);
            });
            game = Add<GameManager>(gm, g =>
            {
                g.GameModeId = modeId;
                g.hintMark = Resources.Load<HintMark>(Data + "HintMark");
            });
            root.SetActive(true);
        }

        // Klondike: stock and waste, four foundations from Ace up by suit, seven piles down in alternate colours.
        void Klondike(string modeId = "Klondike_Draw1", int draw = 1)
        {
            BeginScene();
            var kings = Rules("RulesKings", go =>
            {
                Build(go, 13, SuitOrder.AlternativeColor, RankOrder.DecByOne, -1, -1);
                TakeRun(go, SuitOrder.AlternativeColor, RankOrder.DecByOne);
                Add<DeckSolvedEmpty>(go);
                Add<DeckASBasicGame>(go, a => { a.SuitOrder = SuitOrder.Any; a.RankOrder = RankOrder.Any; });
            });
            var aces = Rules("RulesAces", go =>
            {
                Build(go, 1, SuitOrder.Same, RankOrder.IncByOne, 1, 13);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedBasicFoundation>(go, s => s.CardCount = 13);
            });
            var waste = Rules("RulesWaste", go =>
            {
                Add<DeckRuleNone>(go);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            });
            var pack = Rules("RulesPack", go =>
            {
                Add<DeckRuleNone>(go);
                Add<HandRuleBasicPack>(go, h => h.HowManyCardsTaked = draw);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            }, c => { c.AutoDirection = CardTurnDirection.Right; c.CanBeDragged = false; });
            Pile("DeckW", waste);
            pack.AutoTarget = decks["DeckW"];
            Pile("DeckP", pack, go =>
            {
                Add<PackRuleTurnDeck>(go, p => { p.TurnSourceDeck = decks["DeckW"]; p.TurnCount = -1; });
                Add<DeckMovesCheckEmpty>(go);
                Add<DeckMovesCheckPack>(go);
            });
            var groups = new[] { Group("GroupKings", "K7"), Group("GroupWaste", "W"), Group("GroupAces", "A4") };
            foreach (string name in Names("DeckK", 7))
                Pile(name, kings, go =>
                {
                    Add<DeckTaskTopCardTurn>(go, t => t.State = DeckTaskTopCardTurn.TurnState.NeedOpened);
                    Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
            foreach (string name in Names("DeckA", 4))
                Pile(name, aces, go =>
                {
                    Add<DeckAutoSolveBasicGame>(go, a => a.decksToSolve = Named(Names("DeckK", 7).Concat(new[] { "DeckW" }).ToArray()));
                    Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
            EndScene(modeId, "Klondike");
        }

        // Canfield: the first card dealt sets the foundations' base rank; a reserve refills the four piles.
        void Canfield()
        {
            BeginScene();
            Add<CanfieldParameterSetup>(Child("Parameters"));
            var aces = Rules("RulesAces", go =>
            {
                Build(go, -1, SuitOrder.Same, RankOrder.IncByOne, 1, 13).AceOnKing = true;
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedBasicFoundation>(go, s => s.CardCount = 13);
            });
            var kings = Rules("RulesKings", go =>
            {
                Build(go, -1, SuitOrder.AlternativeColor, RankOrder.DecByOne, -1, -1).KingOnAce = true;
                TakeRun(go, SuitOrder.AlternativeColor, RankOrder.DecByOne).KingOnAce = true;
                Add<DeckSolvedEmpty>(go);
                Add<DeckASBasicGame>(go, a => { a.SuitOrder = SuitOrder.Any; a.RankOrder = RankOrder.Any; });
            });
            var single = Rules("RulesSingle", go =>
            {
                Add<DeckRuleNone>(go);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            });
            var pack = Rules("RulesPack", go =>
            {
                Add<DeckRuleNone>(go);
                Add<HandRuleBasicPack>(go, h => h.HowManyCardsTaked = 3);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            }, c => { c.AutoDirection = CardTurnDirection.Right; c.CanBeDragged = false; });
            pack.AutoTarget = Pile("DeckW", single);
            Pile("DeckR", single, go => Add<DeckTaskTopCardTurn>(go, t => t.State = DeckTaskTopCardTurn.TurnState.NeedOpened));
            Pile("DeckP", pack, go =>
            {
                Add<PackRuleTurnDeck>(go, p => { p.TurnSourceDeck = decks["DeckW"]; p.TurnCount = -1; });
                Add<DeckMovesCheckEmpty>(go);
            });
            var groups = new[] { Group("GroupKings", "K4"), Group("GroupWaste", "W"), Group("GroupReserve", "R") };
            foreach (string name in Names("DeckK", 4))
                Pile(name, kings, go =>
                {
                    Add<DeckTaskAutoFill>(go, f => { f.fromDecks = Named("DeckR"); f.Compare = NumberCompare.MoreOrSame; });
                    Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
            foreach (string name in Names("DeckA", 4))
                Pile(name, aces, go =>
                {
                    Add<DeckAutoSolveBasicGame>(go, a => a.decksToSolve = Named(Names("DeckK", 4)));
                    Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
            EndScene("Canfield", "Canfield");
        }

        // Penguin: the beak sets the base rank, its three fellows start the foundations; seven cells hold one card.
        void Penguin()
        {
            BeginScene();
            Add<PenguinParameterSetup>(Child("Parameters"));
            DeckRuleBasicGame acesRule = null;
            var aces = Rules("RulesAces", go =>
            {
                acesRule = Build(go, -1, SuitOrder.Same, RankOrder.IncByOne, 1, 13);
                acesRule.AceOnKing = true;
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedBasicFoundation>(go, s => s.CardCount = 13);
            });
            var kings = Rules("RulesKings", go =>
            {
                Build(go, -1, SuitOrder.Same, RankOrder.DecByOne, -1, -1).KingOnAce = true;
                TakeRun(go, SuitOrder.Same, RankOrder.DecByOne).KingOnAce = true;
                Add<DeckSolvedEmpty>(go);
                Add<DeckASBasicGame>(go, a => { a.SuitOrder = SuitOrder.Same; a.RankOrder = RankOrder.DecByOne; a.KingOnAce = true; });
            });
            var cells = Rules("RulesCells", go =>
            {
                Build(go, -1, SuitOrder.Any, RankOrder.Any, 1, 1);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedEmpty>(go);
            });
            var none = Rules("RulesPack", go => { Add<DeckRuleNone>(go); Add<HandRuleNone>(go); Add<DeckSolvedEmpty>(go); });
            Pile("DeckP", none);
            var groups = new[] { Group("GroupKings", "K7"), Group("GroupCells", "C7") };
            foreach (string name in Names("DeckC", 7))
                Pile(name, cells, go => Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups));
            foreach (string name in Names("DeckK", 7))
                Pile(name, kings, go => Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups));
            foreach (string name in Names("DeckA", 4))
                Pile(name, aces, go =>
                {
                    Add<PenguinDeckDealRules>(go, d => d.bGame = acesRule);
                    Add<DeckAutoSolveBasicGame>(go, a => a.decksToSolve = Named(Names("DeckK", 7).Concat(Names("DeckC", 7)).ToArray()));
                    Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
            EndScene("Penguin_Suit4", "Penguin");
        }

        // ---------- driving it ----------

        // The app is left and started again: a new engine, the same data folder.
        void Restart(Action scene)
        {
            EngineLoop.Reset();
            decks.Clear();
            scene();
            Frames(1f);
        }

        void Frames(float seconds)
        {
            EngineLoop.Run(seconds, 0.05f);
        }

        // Runs frames until the table is idle in the given state.
        void Settle(GameState state = GameState.Play, float limit = 30f)
        {
            for (float t = 0f; t < limit; t += 0.05f)
            {
                EngineLoop.Frame(0.05f);
                if (game.GameState == state && !Tasks.Instance.IsBusy && !Tasks.IsWorking && DeckManager.IsDeckTasksDone())
                {
                    Frames(0.5f);
                    return;
                }
            }
            Assert.Fail("table did not settle in " + state + " but is in " + game.GameState);
        }

        // Starts the game: the manager lays out a new deck and waits; the same deal again from a seed.
        void Deal(int seed)
        {
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
            GameStateManager.Instance.Seed = seed;
            game.RestartGame();
            Settle();
        }

        static Vector2 ToScreen(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }

        // The visible part of a card: the strip that the card lying on it leaves uncovered, else its centre.
        static Vector2 At(Card card)
        {
            Vector3 p = card.transform.position;
            Card next = card.CurrDeck != null ? card.CurrDeck.GetNext(card) : null;
            if (next != null)
            {
                Vector3 away = p - next.transform.position;
                float extent = (Mathf.Abs(away.x) > Mathf.Abs(away.y) ? card.Bounds.x : card.Bounds.y) / 2f;
                p += away.normalized * (extent - away.magnitude / 2f);
            }
            return ToScreen(p);
        }

        static Vector2 At(Deck deck)
        {
            Card top = deck.TopCard();
            return top != null ? At(top) : ToScreen(deck.transform.position);
        }

        void Tap(Vector2 screen)
        {
            PointerInput.Click(screen);
            Frames(0.1f);
        }

        void Drag(Vector2 from, Vector2 to)
        {
            PointerInput.Down(from);
            for (int i = 1; i <= 8; i++)
            {
                PointerInput.Move(Vector2.Lerp(from, to, i / 8f));
                Frames(0.05f);
            }
            PointerInput.Up(to);
            Frames(0.1f);
        }

        static string Name(Card c)
        {
            return c.Suit.ToString()[0] + c.Rank.ToString();
        }

        static string Cards(Deck deck)
        {
            return string.Join(" ", deck.CardList.Select(c => Name(c) + (c.State == CardTurnState.Open ? "+" : "-")));
        }

        string Table()
        {
            return string.Join("|", decks.Values.OrderBy(d => d.Id).Select(d => d.name + ":" + Cards(d)));
        }

        static Card Get(string card)
        {
            var suits = new Dictionary<char, Suit> { { 'D', Suit.Diamond }, { 'H', Suit.Heart }, { 'C', Suit.Club }, { 'S', Suit.Spade } };
            return CardManager.Get(suits[card[0]], int.Parse(card.Substring(1).TrimEnd('+', '-')));
        }

        // Lays out a position on a dealt table: "DeckK1: D13- S8+" puts those cards bottom first, closed (-) or
        // open (+), in that pile; every other card goes closed to the stock.
        void Lay(params string[] piles)
        {
            foreach (Deck deck in decks.Values)
                deck.RemoveAllCards();
            var laid = new HashSet<Card>();
            foreach (string spec in piles)
            {
                string[] parts = spec.Split(':');
                foreach (string c in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Card card = Get(c);
                    laid.Add(card);
                    DeckManager.TakeDealerCardToDeck(card.cardId, c.EndsWith("+") ? CardTurnState.Open : CardTurnState.Close, decks[parts[0].Trim()].Id);
                }
            }
            foreach (Card card in CardManager.GetCards().Where(c => !laid.Contains(c)))
                DeckManager.TakeDealerCardToDeck(card.cardId, CardTurnState.Close, decks["DeckP"].Id);
            foreach (Deck deck in decks.Values)
                deck.ResetShape();
            Frames(0.5f);
        }

        static string Top(Deck deck, int count = 1)
        {
            return Cards(deck).Split(' ').Reverse().Take(count).Reverse().Aggregate((a, b) => a + " " + b);
        }

        // ---------- jobs ----------

        [Fact]
        public void NewGameDealsThroughTheTaskQueueAndDealsAgain()
        {
            Klondike();
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
            Assert.Equal(52, decks["DeckP"].Count);
            Tap(At(decks["DeckP"]));
            Assert.Equal(GameState.Deal, game.GameState);
            Settle();
            for (int i = 1; i <= 7; i++)
            {
                Deck pile = decks["DeckK" + i];
                Assert.True(i == pile.Count, Table());
                Assert.Equal(CardTurnState.Open, pile.TopCard().State);
                Assert.All(pile.CardList.Take(i - 1), c => Assert.Equal(CardTurnState.Close, c.State));
            }
            Assert.Equal(24, decks["DeckP"].Count);
            string first = Table();
            game.RestartGame();
            Settle();
            Assert.Equal(first, Table());
            game.SetupNewGame();
            Frames(0.5f);
            Tap(At(decks["DeckP"]));
            Settle();
            Assert.NotEqual(first, Table());
            Assert.Equal(52, CardManager.GetCards().Length);
        }

        [Fact]
        public void MovesByDragTapTapAndAutoTargetAndRefusedMovesGoBack()
        {
            Klondike();
            Deal(3);
            Lay("DeckK1: D13- S8+", "DeckK2: H9+", "DeckK3: C5- D7+", "DeckK4: H4+", "DeckK5: C2- H13+");
            int failedMoves = 0, failedPicks = 0;
            OnCardMoveFailed moveFailed = (c, d) => failedMoves++;
            OnCardPickFailed pickFailed = (d, c) => failedPicks++;
            CardGameSetup.OnCardMoveFailed += moveFailed;
            CardGameSetup.OnCardPickFailed += pickFailed;
            try
            {
                Drag(At(Get("S8")), At(decks["DeckK2"]));
                Settle();
                Assert.Equal("H9+ S8+", Cards(decks["DeckK2"]));
                Assert.Equal("D13+", Cards(decks["DeckK1"]));

                Tap(At(Get("D7")));
                Tap(At(Get("S8")));
                Settle();
                Assert.Equal("H9+ S8+ D7+", Cards(decks["DeckK2"]));
                Assert.Equal("C5+", Cards(decks["DeckK3"]));

                Card top = decks["DeckP"].TopCard();
                Tap(At(decks["DeckP"]));
                Settle();
                Assert.Same(top, decks["DeckW"].TopCard());
                Assert.Equal(CardTurnState.Open, top.State);

                Card h4 = Get("H4");
                Vector2 home = h4.WorldPosition;
                Drag(At(h4), At(decks["DeckK1"]));
                Assert.Equal(1, failedMoves);
                Settle();
                Assert.Equal("H4+", Cards(decks["DeckK4"]));
                Assert.True((h4.WorldPosition - home).magnitude < 1f);

                Tap(At(Get("C2")));
                Assert.Equal(1, failedPicks);
                Frames(0.1f);
                Assert.NotEqual(0f, Get("C2").LocalRotation);
                Settle();
                Assert.Equal(0f, Get("C2").LocalRotation);
                Assert.Equal(2, GameStateManager.Instance.MoveCount);
            }
            finally
            {
                CardGameSetup.OnCardMoveFailed -= moveFailed;
                CardGameSetup.OnCardPickFailed -= pickFailed;
            }
        }

        [Fact]
        public void StockTurnsCardsToTheWasteAndBackWhenEmpty()
        {
            Klondike("Klondike_Draw3", 3);
            Deal(5);
            Deck pack = decks["DeckP"], waste = decks["DeckW"];
            var order = pack.CardList.ToList();
            Tap(At(pack));
            Settle();
            Assert.True(order.Skip(21).Reverse().SequenceEqual(waste.CardList), Table() + " " + game.GameState);
            for (int i = 1; i < 8; i++)
            {
                Tap(At(pack));
                Settle();
            }
            Assert.Equal(0, pack.Count);
            Assert.All(waste.CardList, c => Assert.Equal(CardTurnState.Open, c.State));
            Tap(At(pack));
            Settle();
            Assert.Equal(order, pack.CardList);
            Assert.All(pack.CardList, c => Assert.Equal(CardTurnState.Close, c.State));
            Assert.Equal(1, pack.GetParameter("PackRuleTurned"));
            game.UndoButton();
            Settle();
            Assert.Equal(24, waste.Count);
            Assert.Equal(0, pack.GetParameter("PackRuleTurned"));
        }

        [Fact]
        public void HintMarksMovableCardsAndUndoTakesBackTheMoveWithItsTurn()
        {
            Klondike();
            Deal(3);
            Lay("DeckK1: D13- S8+", "DeckK2: H9+", "DeckK3: C5- D7+");
            GameStateManager.Instance.Scores = 50;
            Drag(At(Get("S8")), At(decks["DeckK2"]));
            Settle();
            Assert.Equal("D13+", Cards(decks["DeckK1"]));
            game.HintButton();
            var hinted = Object.FindObjectsOfType<HintMark>().Select(h => h.card).ToList();
            Assert.Equal(3, hinted.Count);
            Assert.Contains(Get("D7"), hinted);
            Assert.Contains(Get("D13"), hinted);
            Assert.Contains(decks["DeckP"].TopCard(), hinted);
            Frames(5f);
            Assert.Empty(Object.FindObjectsOfType<HintMark>());
            game.UndoButton();
            Settle();
            Assert.Equal("D13- S8+", Cards(decks["DeckK1"]));
            Assert.Equal("H9+", Cards(decks["DeckK2"]));
            Assert.Equal(1, GameStateManager.Instance.UndoCount);
            Assert.Equal(40, GameStateManager.Instance.Scores);
            Assert.False(GameStateManager.Instance.HasUndos && GameStateManager.Instance.Scores > 40);
        }

        static string Run(char suit, int from, int to, char state = '+')
        {
            return string.Join(" ", Enumerable.Range(from, to - from + 1).Select(r => suit.ToString() + r + state));
        }

        [Fact]
        public void AutoCompleteSolvesAnOpenTableAndTheWinIsReportedAndCelebrated()
        {
            Klondike();
            Deal(3);
            Lay("DeckA1: " + Run('D', 1, 12), "DeckA2: " + Run('H', 1, 12), "DeckA3: " + Run('C', 1, 12), "DeckA4: " + Run('S', 1, 10),
                "DeckK1: D13+ S12+", "DeckK2: H13+", "DeckK3: C13+", "DeckK4: S13+", "DeckK5: S11+");
            Assert.False(game.IsGameSolved());
            var solved = GameSystem.GetModeWithId("Klondike_Draw1").GetStatisticsValueData("Mode_DealsSolved");
            double before = solved.GetDoubleValue();
            var states = new List<GameState>();
            OnGameStateChanged changed = s => states.Add(s);
            CardGameSetup.OnGameStateChanged += changed;
            try
            {
                Drag(At(Get("S11")), At(decks["DeckA4"]));
                Settle(GameState.Solved);
            }
            finally
            {
                CardGameSetup.OnGameStateChanged -= changed;
            }
            Assert.Equal(new[] { GameState.AutoSolve, GameState.Solved }, states);
            Assert.True(game.IsGameSolved());
            Assert.All(Names("DeckA", 4), n => Assert.Equal(13, decks[n].Count));
            Assert.Equal(before + 1, solved.GetDoubleValue());
            Frames(2.5f);
            Assert.Equal(GameState.WinAnimation, game.GameState);
            Assert.Equal(52, Object.FindObjectsOfType<CardSprite>().Length);
            Assert.NotNull(FigureAnimator.Current);
            Frames(10f);
            Assert.Equal(GameState.ShowResults, game.GameState);
            Assert.Empty(Object.FindObjectsOfType<CardSprite>());
            Assert.NotNull(Object.FindObjectOfType<SingleResultDialog>());
        }

        static readonly string[] RankText = { "A", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

        [Fact]
        public void CanfieldBaseRankComesFromTheFirstCardAndIsKeptInTheSave()
        {
            Canfield();
            Deal(11);
            Card baseCard = decks["DeckA1"].TopCard();
            Assert.Equal(1, decks["DeckA1"].Count);
            var rules = GameObject.Find("RulesAces").GetComponent<DeckRuleBasicGame>();
            Assert.Equal(baseCard.Rank, rules.RankStartWith);
            Assert.Equal(baseCard.Rank, GameStateManager.Instance.GetParameter("RulesAcesBaseValue", 0));
            Assert.All(Names("DeckA", 4), n => Assert.Equal(RankText[baseCard.Rank], decks[n].GetComponentInChildren<TableauDeckMark>().Text));
            Assert.Equal(13, decks["DeckR"].Count);
            Assert.Equal(CardTurnState.Open, decks["DeckR"].TopCard().State);
            Assert.All(Names("DeckK", 4), n => Assert.Equal(1, decks[n].Count));
            Assert.Equal(34, decks["DeckP"].Count);

            var others = CardManager.GetCards().Where(c => c.Rank != baseCard.Rank).Take(5).Select(Name).ToArray();
            string fellow = (baseCard.Suit == Suit.Heart ? "S" : "H") + baseCard.Rank;
            Lay("DeckA1: " + Name(baseCard) + "+", "DeckK1: " + fellow + "+", "DeckR: " + others[0] + "- " + others[1] + "+",
                "DeckK2: " + others[2] + "+", "DeckK3: " + others[3] + "+", "DeckK4: " + others[4] + "+");
            Drag(At(Get(fellow)), At(decks["DeckA2"]));
            Settle();
            Assert.Equal(fellow + "+", Cards(decks["DeckA2"]));
            Assert.Equal(others[1] + "+", Cards(decks["DeckK1"]));
            Assert.Equal(others[0] + "+", Cards(decks["DeckR"]));
            string table = Table();
            EngineLoop.Pause(true);
            Restart(Canfield);
            Assert.Equal(GameState.Play, game.GameState);
            Assert.Equal(table, Table());
            Assert.Equal(baseCard.Rank, GameObject.Find("RulesAces").GetComponent<DeckRuleBasicGame>().RankStartWith);
            Assert.Equal(RankText[baseCard.Rank], decks["DeckA4"].GetComponentInChildren<TableauDeckMark>().Text);
        }

        [Fact]
        public void PenguinBeakSetsTheBaseAndItsFellowsStartTheFoundations()
        {
            Penguin();
            Deal(2);
            Card beak = decks["DeckK1"].BottomCard();
            int rank = beak.Rank;
            Assert.All(Names("DeckK", 7), n => Assert.Equal(7, decks[n].Count));
            Assert.All(Names("DeckA", 3), n => Assert.Equal(rank, decks[n].TopCard().Rank));
            Assert.Equal(0, decks["DeckA4"].Count);
            Assert.Equal(0, decks["DeckP"].Count);
            Assert.Equal(rank, GameObject.Find("RulesAces").GetComponent<DeckRuleBasicGame>().RankStartWith);
            Assert.Equal(rank == 1 ? 13 : rank - 1, GameObject.Find("RulesKings").GetComponent<DeckRuleBasicGame>().RankStartWith);
            Assert.Equal(rank, GameStateManager.Instance.GetParameter("RulesKingsBaseValue", 0));
        }

        [Fact]
        public void ContinueLaterSavesTheGameAndTheNextStartLoadsIt()
        {
            Klondike();
            Deal(4);
            Tap(At(decks["DeckP"]));
            Settle();
            Frames(3f);
            string table = Table();
            var state = GameStateManager.Instance;
            int moves = state.MoveCount;
            TimeSpan time = state.GameTime;
            EngineLoop.Pause(true);
            string file = System.IO.Path.Combine(dataPath, "SaveGame_Klondike_Draw1.txt");
            Assert.True(System.IO.File.Exists(file));
            Restart(() => Klondike());
            Assert.Equal(GameState.Play, game.GameState);
            Assert.Equal(table, Table());
            Assert.Equal(4, state.Seed);
            Assert.InRange(state.GameTime, time, time + TimeSpan.FromSeconds(1.5));
            Assert.False(System.IO.File.Exists(file));
            game.UndoButton();
            Settle();
            Assert.Equal(24, decks["DeckP"].Count);
            Assert.Equal(0, decks["DeckW"].Count);
        }

        [Fact]
        public void DemoIsRecordedAndReplaysToTheSameTable()
        {
            Klondike();
            Frames(1f);
            var demo = AutoPlayControl.Instance;
            demo.Reset();
            demo.State = AutoPlayState.Record;
            Tap(At(decks["DeckP"]));
            Settle();
            for (int i = 0; i < 3; i++)
            {
                Tap(At(decks["DeckP"]));
                Settle();
            }
            demo.SaveGame();
            demo.State = AutoPlayState.None;
            string recorded = Table();
            string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(dataPath, "HG_Klondike_Draw1.txt"));
            Assert.Equal(GameStateManager.Instance.Seed.ToString(), lines[0]);
            Assert.Equal(new[] { "[S]", "[W]2" }, lines.Skip(3).Take(2));
            Assert.Equal(3, lines.Count(l => l.StartsWith("[C]")));

            // Replayed as the demo set-up does it, from the recording just made.
            game.SetupNewGame();
            demo.LoadGameR();
            demo.State = AutoPlayState.Play;
            DeckManager.DestroyCards();
            dealer.FillDeck(demo.Seed, true, demo.DealerMin, demo.DealerMax);
            Frames(1f);
            Tap(At(decks["DeckP"]));
            for (int i = 0; i < 400 && !demo.IsEnded; i++)
                Frames(0.05f);
            Assert.Equal(AutoPlayState.Ended, demo.State);
            Assert.Equal(recorded, Table());
        }

        [Fact]
        public void DemoModePlaysTheShippedRecordingWithoutThePlayer()
        {
            Klondike();
            GameManager.AutoPlay = true;
            Frames(1.5f);
            Assert.Equal(AutoPlayState.Play, AutoPlayControl.Instance.State);
            Assert.False(game.AcceptTouches());
            for (int i = 0; i < 2000 && AutoPlayControl.Instance.State == AutoPlayState.Play; i++)
                Frames(0.05f);
            Assert.Equal(AutoPlayState.Ended, AutoPlayControl.Instance.State);
            Assert.True(GameStateManager.Instance.MoveCount > 0);
        }
    }
}
