/*
 * Builds card-game tables in code the way a solitaire scene holds them, then drives them with
 * pointer input and engine frames and checks the results. Each test calls one scene builder
 * (Klondike, Canfield, Penguin or Spiderette): BeginScene sets up the shared scene, rule holders
 * and piles are added into the decks dictionary, and EndScene adds the dealer and game manager and
 * activates the root. Tests then deal from a seed, may rearrange cards with Lay, act through Drag,
 * Tap, buttons or GameManager calls, and wait in Settle until all queued work is done before
 * asserting on a text rendering of the table. Restart resets the engine and rebuilds a scene to
 * check what comes back from saved data. Static state such as auto-play and the screen resolution
 * is reset in BeginScene and restored in Dispose.
 */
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
    /// <summary>
    /// Each test builds its own scene from nothing; the fields below hold that scene and are filled
    /// again by Restart.
    /// </summary>
    public class CardEngineTests : EngineTest
    {
        /// <summary>
        /// Prefix of every Resources.Load path, so Data + "Deck" loads "CardGame/Deck" and
        /// Group(..., "K7") loads "CardGame/DeckGroupData_K7".
        /// </summary>
        const string Data = "CardGame/";

        // ---------- the table, built as a solitaire scene holds it ----------

        GameObject root;
        /// <summary>
        /// Every pile by name, such as "DeckK3". A pile's Id is the dictionary's count when it was
        /// added, so the order in which a builder creates piles fixes the Ids, and Table lists
        /// piles in that order.
        /// </summary>
        readonly Dictionary<string, Deck> decks = new Dictionary<string, Deck>();
        /// <summary>
        /// Set in EndScene, so neither is usable before a scene builder has finished.
        /// </summary>
        GameManager game;
        Dealer dealer;

        /// <summary>
        /// Adds the component and runs the optional setter at once. For objects under the still
        /// inactive root, Unity does not wake the component until EndScene activates the root, so
        /// the setter's values are already in place when it does.
        /// </summary>
        static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (set != null)
                set(c);
            return c;
        }

        /// <summary>
        /// Parents with worldPositionStays false, so the new object keeps its default local
        /// transform under root.
        /// </summary>
        GameObject Child(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform, false);
            return go;
        }

        // A rule holder: the rule components of a kind of pile, shared by the piles through their comparer.
        DeckRuleComparer Rules(string name, Action<GameObject> rules, Action<DeckRuleComparer> set = null)
        {
            // The callback adds the rule components first; the comparer and its optional settings
            // then go on the same object, which is why GetComponent on a comparer finds those
            // rules.
            GameObject go = Child(name);
            rules(go);
            return Add(go, set);
        }

        Deck Pile(string name, DeckRuleComparer rules, Action<GameObject> own = null)
        {
            // Every pile is a clone of the same Deck prefab; name, Id and rules are what tell
            // piles apart.
            var deck = Object.Instantiate(Resources.Load<Deck>(Data + "Deck"));
            deck.name = name;
            deck.transform.SetParent(root.transform, false);
            // Id is taken before the entry is added, so the first pile gets 0, the second 1, and
            // so on.
            deck.Id = decks.Count;
            deck.RuleComparer = rules;
            decks[name] = deck;
            // Runs after the pile is registered, so the callback can already look up this pile by
            // name.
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
            // Indexing the dictionary throws KeyNotFoundException for a name not yet created, so
            // callers must build the piles first, as AutoSolveFrom does after Piles.
            return names.Select(n => decks[n]).ToArray();
        }

        static string[] Names(string prefix, int count)
        {
            // Names("DeckK", 3) gives DeckK1, DeckK2, DeckK3; numbering starts at 1 to match the
            // pile names used everywhere.
            return Enumerable.Range(1, count).Select(i => prefix + i).ToArray();
        }

        /// <summary>
        /// Hand rule: what may be picked up from a pile. The defaults of -1 cards at once and not
        /// only the top are what the column rules use to take runs; foundations and the waste pass
        /// 1 and true.
        /// </summary>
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

        /// <summary>
        /// Deck rule: what may be put on a pile. Foundations pass start 1, same suit, rising by
        /// one, 1 at a time, at most 13; Canfield and Penguin pass a start of -1, and their tests
        /// show the dealt base card's rank replacing it.
        /// </summary>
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
            // The work counter and the task manager are shared between tests, so anything left
            // over from a previous test is drained and reset before the new table starts.
            while (Tasks.IsWorking)
                Tasks.DecWork();
            Tasks.Instance.Reset();
            // Auto-play and challenge flags are static; clearing them keeps a demo or challenge
            // setting from a previous test out of this one.
            AutoPlayControl.Instance.State = AutoPlayState.None;
            GameManager.AutoPlay = false;
            GameManager.IsChallengeMode = false;
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            // An orthographic size of 540 is half of the 1080-pixel height, so one world unit is
            // one screen pixel and world (0,0) sits at screen (960,540).
            Add<Camera>(cam, c => c.orthographicSize = 540f);
            // Unity UI receives no pointer events without an event system in the scene.
            new GameObject("EventSystem", typeof(EventSystem));
            var themes = ThemeManager.Instance;
            // Waits at most 200 frames of 0.1 s, 20 s of engine time, for themes to load; the
            // assert fails the test if they never do.
            for (int i = 0; i < 200 && !themes.ThemesAreReady; i++)
                EngineLoop.Frame(0.1f);
            Assert.True(themes.ThemesAreReady);
            root = new GameObject("Scene");
            // Kept inactive while the table is put together, so no component under it wakes before
            // all of them are configured; EndScene turns it on.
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
                // Both the layout asset and its name come from the data name, so "Klondike" uses
                // TableauLayout_Klondike with "Layout_Klondike".
                t.layouts = new[] { Resources.Load<TableauLayout>(Data + "TableauLayout_" + data) };
                t.LayoutName = "Layout_" + data;
            });
            var dealerObject = Child("Dealer");
            dealerObject.AddComponent<AudioSource>();
            dealer = Add<Dealer>(dealerObject, d =>
            {
                d.BasicCard = Resources.Load<Card>(Data + "Card");
                // Indexing throws if DeckP does not exist; every scene builder creates DeckP
                // before calling EndScene.
                d.deck = decks["DeckP"];
                d.deckSetup = Resources.Load<DeckSetup>(Data + "DeckSetup_52");
                d.DealerData = Resources.Load<DealerData>(Data + "DealerData_" + data);
                // The shuffle count ranges from the given value to twice it, 60 to 120 by default.
                d.ShuffleCountMin = shuffle;
                d.ShuffleCountMax = shuffle * 2;
            });
            Add<SolitaireReporter>(Child("Reporter"));
            Add<FigureAnimator>(Child("WinAnimation"), f =>
            {
                f.controllers = new[] { Resources.Load<FigurePath.FigureController2D>(Data + "FigureCircle") };
                // Two keys with tangent 1, a straight line from (0,0) to (1,1).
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
                // The drag ease is a private serialized field, set in the scene.
                typeof(SolitaireControl).GetField("touchMoveCurve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, linear);
            });
            // The game manager is added last, after the control and the canvas on the same object,
            // and everything wakes together when the root is activated next.
            game = Add<GameManager>(gm, g =>
            {
                g.GameModeId = modeId;
                g.hintMark = Resources.Load<HintMark>(Data + "HintMark");
            });
            root.SetActive(true);
        }

        // The piles of a kind: each with its own components, and the moves check over the given groups.
        void Piles(string prefix, int count, DeckRuleComparer rules, DeckGroup[] groups, Action<GameObject> own = null)
        {
            // Each pile gets its own components first and then, where groups are given, the moves
            // check; Spiderette's foundations pass null and get no moves check.
            foreach (string name in Names(prefix, count))
                Pile(name, rules, go =>
                {
                    if (own != null)
                        own(go);
                    if (groups != null)
                        Add<DeckMovesCheckBasicGame>(go, m => m.deckGroups = groups);
                });
        }

        // Foundations built up by suit from the start rank, one card at a time, solved with thirteen.
        DeckRuleComparer Foundations(int start, bool wrap)
        {
            return Rules("RulesAces", go =>
            {
                // With wrap on, AceOnKing lets an Ace follow a King, which Canfield and Penguin
                // need when the base rank is not 1. Only the top single card may be taken, and a
                // foundation counts as solved at 13 cards.
                Build(go, start, SuitOrder.Same, RankOrder.IncByOne, 1, 13).AceOnKing = wrap;
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedBasicFoundation>(go, s => s.CardCount = 13);
            });
        }

        // Piles built down and taken as runs; with a complete order they let the game finish itself.
        DeckRuleComparer Columns(int start, SuitOrder suits, bool wrap, bool ordered = false)
        {
            return Rules("RulesKings", go =>
            {
                // MaxCount -1 and any number at once let whole runs land; Klondike's start of 13
                // is why only a King goes to an empty column, as the rules test checks with H13
                // and D7.
                Build(go, start, suits, RankOrder.DecByOne, -1, -1).KingOnAce = wrap;
                TakeRun(go, suits, RankOrder.DecByOne).KingOnAce = wrap;
                Add<DeckSolvedEmpty>(go);
                // Only a column with ordered set passes its suit and rank order to this component;
                // otherwise any suit and rank are given. Penguin is the one builder that sets it.
                Add<DeckASBasicGame>(go, a => { a.SuitOrder = ordered ? suits : SuitOrder.Any; a.RankOrder = ordered ? RankOrder.DecByOne : RankOrder.Any; a.KingOnAce = wrap; });
            });
        }

        // The stock, turning its cards to the waste and the waste back without limit.
        void StockAndWaste(int draw)
        {
            var waste = Rules("RulesWaste", go =>
            {
                // Nothing may be put on the waste by the player, and only its top card may be
                // taken.
                Add<DeckRuleNone>(go);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            });
            var pack = Rules("RulesPack", go =>
            {
                Add<DeckRuleNone>(go);
                // Each stock tap takes draw cards: 1 in Klondike_Draw1, 3 in Klondike_Draw3 and
                // Canfield.
                Add<HandRuleBasicPack>(go, h => h.HowManyCardsTaked = draw);
                Add<DeckSolvedEmpty>(go);
                Add<DeckAutoSolvableEmpty>(go);
            }, c => { c.AutoDirection = CardTurnDirection.Right; c.CanBeDragged = false; });
            // Rule holders create no piles, so in Klondike the stock is the first pile with Id 0
            // and the waste gets Id 1.
            GameObject stock = Pile("DeckP", pack, go => { Add<DeckMovesCheckEmpty>(go); Add<DeckMovesCheckPack>(go); }).gameObject;
            pack.AutoTarget = Pile("DeckW", waste);
            // TurnCount -1 is what the existing comment above calls turning back without limit;
            // the stock test sees the turn recorded as a deck parameter.
            Add<PackRuleTurnDeck>(stock, p => { p.TurnSourceDeck = decks["DeckW"]; p.TurnCount = -1; });
        }

        void AutoSolveFrom(string[] foundations, params string[] piles)
        {
            // Each foundation gets an auto-solve component listing the piles whose cards it may
            // pull during auto-complete.
            foreach (string name in foundations)
                Add<DeckAutoSolveBasicGame>(decks[name].gameObject, a => a.decksToSolve = Named(piles));
        }

        // Klondike: stock and waste, four foundations from Ace up by suit, seven piles down in alternate colours.
        void Klondike(string modeId = "Klondike_Draw1", int draw = 1, Action more = null)
        {
            BeginScene();
            // Rule holders come before the piles because every pile needs its comparer when it is
            // created.
            var kings = Columns(13, SuitOrder.AlternativeColor, false);
            var aces = Foundations(1, false);
            StockAndWaste(draw);
            var groups = new[] { Group("GroupKings", "K7"), Group("GroupWaste", "W"), Group("GroupAces", "A4") };
            Piles("DeckA", 4, aces, groups);
            // Turns a pile's new top card open when it is closed; after a Lay the test sees D13
            // open once S8 leaves it.
            Piles("DeckK", 7, kings, groups, go => Add<DeckTaskTopCardTurn>(go, t => t.State = DeckTaskTopCardTurn.TurnState.NeedOpened));
            // The waste is a source too, so auto-complete can also empty it.
            AutoSolveFrom(Names("DeckA", 4), Names("DeckK", 7).Concat(new[] { "DeckW" }).ToArray());
            // Runs after all piles exist and before EndScene, so extra components join the table
            // while the root is still inactive.
            if (more != null)
                more();
            EndScene(modeId, "Klondike");
        }

        // Canfield: the first card dealt sets the foundations' base rank; a reserve refills the four piles.
        void Canfield()
        {
            BeginScene();
            // The tests show this setup copying the first dealt card's rank into the foundation
            // rule and saving it as "RulesAcesBaseValue".
            Add<CanfieldParameterSetup>(Child("Parameters"));
            var aces = Foundations(-1, true);
            var kings = Columns(-1, SuitOrder.AlternativeColor, true);
            StockAndWaste(3);
            // The reserve reuses the waste's comparer, so only its top card may be taken and
            // nothing may be put on it; it is created after DeckW, which must already exist.
            Pile("DeckR", decks["DeckW"].RuleComparer, go => Add<DeckTaskTopCardTurn>(go, t => t.State = DeckTaskTopCardTurn.TurnState.NeedOpened));
            var groups = new[] { Group("GroupKings", "K4"), Group("GroupWaste", "W"), Group("GroupReserve", "R") };
            // The Canfield test shows this refill: once the fellow leaves DeckK1 empty, the
            // reserve's top card drops into it.
            Piles("DeckK", 4, kings, groups, go => Add<DeckTaskAutoFill>(go, f => { f.fromDecks = Named("DeckR"); f.Compare = NumberCompare.MoreOrSame; }));
            Piles("DeckA", 4, aces, groups);
            // Canfield's auto-complete pulls from the four columns only.
            AutoSolveFrom(Names("DeckA", 4), Names("DeckK", 4));
            EndScene("Canfield", "Canfield");
        }

        // Penguin: the beak sets the base rank, its three fellows start the foundations; seven cells hold one card.
        void Penguin()
        {
            BeginScene();
            Add<PenguinParameterSetup>(Child("Parameters"));
            var aces = Foundations(-1, true);
            var kings = Columns(-1, SuitOrder.Same, true, true);
            var cells = Rules("RulesCells", go =>
            {
                // Any card, one at a time and at most one, so a cell holds a single card.
                Build(go, -1, SuitOrder.Any, RankOrder.Any, 1, 1);
                TakeRun(go, SuitOrder.Any, RankOrder.Any, 1, true);
                Add<DeckSolvedEmpty>(go);
            });
            // A stock that neither takes nor gives cards; the Penguin test shows it empty after
            // the deal.
            Pile("DeckP", Rules("RulesPack", go => { Add<DeckRuleNone>(go); Add<HandRuleNone>(go); Add<DeckSolvedEmpty>(go); }));
            var groups = new[] { Group("GroupKings", "K7"), Group("GroupCells", "C7") };
            Piles("DeckC", 7, cells, groups);
            Piles("DeckK", 7, kings, groups);
            // GetComponent on the comparer finds the DeckRuleBasicGame that Foundations put on the
            // same object.
            Piles("DeckA", 4, aces, groups, go => Add<PenguinDeckDealRules>(go, d => d.bGame = aces.GetComponent<DeckRuleBasicGame>()));
            AutoSolveFrom(Names("DeckA", 4), Names("DeckK", 7).Concat(Names("DeckC", 7)).ToArray());
            EndScene("Penguin_Suit4", "Penguin");
        }

        // Spiderette: the stock deals a card to every pile while none is empty; finished suits leave for the foundations.
        void Spiderette()
        {
            BeginScene();
            var kings = Rules("RulesKings", go =>
            {
                Build(go, -1, SuitOrder.Any, RankOrder.DecByOne, -1, -1);
                // Any card may be placed one lower on a column, but only a run of one suit going
                // down may be taken from it.
                TakeRun(go, SuitOrder.Same, RankOrder.DecByOne);
                Add<DeckSolvedEmpty>(go);
            });
            var closed = Rules("RulesClosed", go => { Add<DeckRuleNone>(go); Add<HandRuleNone>(go); Add<DeckAutoSolvableNever>(go); });
            // Foundations the player can neither put on nor take from; only DeckTaskCollectSuit
            // fills them.
            var aces = Rules("RulesAces", go => { Add<DeckRuleNone>(go); Add<HandRuleNone>(go); Add<DeckSolvedBasicFoundation>(go, s => s.CardCount = 13); });
            var tableau = Group("GroupKings", "K7");
            var foundations = Group("GroupAces", "A4");
            Pile("DeckP", closed, go =>
            {
                // One deal task places one open card on each of DeckK1 to DeckK7.
                Add<DeckClickHandlerDealer>(go, d => d.DealTasks.Add(new DeckClickHandlerDealer.DealTask
                {
                    Targets = Names("DeckK", 7).Select(n => new DeckClickHandlerDealer.DealTarget { TargetDeckName = n, Opened = true }).ToList()
                }));
                // The Spiderette test shows a stock tap failing when a pile of this group is
                // empty.
                Add<DeckCheckNotEmpty>(go, c => c.Group = tableau);
                Add<DeckMovesCheckEmpty>(go);
            });
            Piles("DeckA", 4, aces, null);
            Piles("DeckK", 7, kings, new[] { tableau }, go =>
            {
                Add<DeckTaskTopCardTurn>(go, t => t.State = DeckTaskTopCardTurn.TurnState.NeedOpened);
                // Sends a finished suit to the foundations group; the test sees S1 to S13 leave
                // DeckK1 for DeckA1.
                Add<DeckTaskCollectSuit>(go, t => t.targetGroup = foundations);
            });
            EndScene("Spiderette_Suit4", "Spiderette");
        }

        /// <summary>
        /// Read when xUnit creates the test instance, before BeginScene changes the resolution, so
        /// Dispose can put back what was there before.
        /// </summary>
        readonly int screenWidth = Screen.width, screenHeight = Screen.height;

        public override void Dispose()
        {
            // Restores the screen and clears the static auto-play flags that the demo tests turn
            // on, before the base class tears down the engine.
            Screen.SetResolution(screenWidth, screenHeight, false);
            GameManager.AutoPlay = false;
            AutoPlayControl.Instance.State = AutoPlayState.None;
            base.Dispose();
        }

        // ---------- driving it ----------

        // The app is left and started again: a new engine, the same data folder.
        void Restart(Action scene)
        {
            EngineLoop.Reset();
            // Needed because Pile takes Ids from decks.Count; without clearing, Ids would carry on
            // from the old scene's count and names would still point at the old piles.
            decks.Clear();
            scene();
            // A second of frames lets the new scene start and load what the previous run saved.
            Frames(1f);
        }

        void Frames(float seconds)
        {
            // Advances engine time by the given seconds, passing the same 0.05 step that Settle
            // uses.
            EngineLoop.Run(seconds, 0.05f);
        }

        // Runs frames until the table is idle in the given state.
        void Settle(GameState state = GameState.Play, float limit = 30f)
        {
            // With a 30 s limit this runs at most 600 frames of 0.05 s.
            for (float t = 0f; t < limit; t += 0.05f)
            {
                EngineLoop.Frame(0.05f);
                // Idle means the game state matches, the task manager is not busy, no work count
                // is pending and every deck task is done; half a second more then runs before
                // returning.
                if (game.GameState == state && !Tasks.Instance.IsBusy && !Tasks.IsWorking && DeckManager.IsDeckTasksDone())
                {
                    Frames(0.5f);
                    return;
                }
            }
            // The message names both the awaited state and the current one.
            Assert.Fail("table did not settle in " + state + " but is in " + game.GameState);
        }

        // Starts the game: the manager lays out a new deck and waits; the same deal again from a seed.
        void Deal(int seed)
        {
            // A second of frames lets the fresh scene reach WaitDeal before the seed is set.
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
            GameStateManager.Instance.Seed = seed;
            // Restarting with a fixed seed gives the same deal each time; the first test checks
            // that with RestartGame.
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
                // Takes the card's width when the covering card is offset mostly sideways, its
                // height otherwise, and halves it.
                float extent = (Mathf.Abs(away.x) > Mathf.Abs(away.y) ? card.Bounds.x : card.Bounds.y) / 2f;
                // Moves to the middle of the uncovered strip. Example: Bounds.y 200, the next card
                // 40 below; away is 40 up, extent 100, so p moves 100 - 20 = 80 up, halfway
                // between the covering card's top edge at +60 and this card's top edge at +100.
                p += away.normalized * (extent - away.magnitude / 2f);
            }
            return ToScreen(p);
        }

        static Vector2 At(Deck deck)
        {
            Card top = deck.TopCard();
            // An empty pile is hit at its own position.
            return top != null ? At(top) : ToScreen(deck.transform.position);
        }

        // Taps a dialog button at its place on screen.
        void Press(Component button)
        {
            PointerInput.Click(button.gameObject);
            Frames(0.5f);
        }

        // Presses the button of the open choice box or message box.
        void Choose(int index)
        {
            Frames(0.5f);
            // Buttons are ordered by sibling index, so index 0 is the first in the hierarchy;
            // ElementAt throws when there are fewer buttons. Half a second first lets the box
            // appear.
            Press(Object.FindObjectsOfType<ChooseBoxButton>().OrderBy(b => b.transform.GetSiblingIndex()).ElementAt(index));
        }

        void Tap(Vector2 screen)
        {
            PointerInput.Click(screen);
            Frames(0.1f);
        }

        void Drag(Vector2 from, Vector2 to)
        {
            PointerInput.Down(from);
            // Eight moves of an eighth each, one frame apiece, so a drag from (0,0) to (80,0)
            // steps 10 pixels a time before the release at the target.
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
            // Suit initial and rank number, so Spade 8 becomes "S8"; the initials D, H, C and S
            // are the ones Get reads back.
            return c.Suit.ToString()[0] + c.Rank.ToString();
        }

        static string Cards(Deck deck)
        {
            // Cards are listed bottom first, "+" for open and "-" for closed, so S8 dropped on H9
            // reads "H9+ S8+".
            return string.Join(" ", deck.CardList.Select(c => Name(c) + (c.State == CardTurnState.Open ? "+" : "-")));
        }

        string Table()
        {
            // Piles in Id order as "name:cards" joined by "|"; two equal strings mean the same
            // cards in the same places and states.
            return string.Join("|", decks.Values.OrderBy(d => d.Id).Select(d => d.name + ":" + Cards(d)));
        }

        static Card Get(string card)
        {
            var suits = new Dictionary<char, Suit> { { 'D', Suit.Diamond }, { 'H', Suit.Heart }, { 'C', Suit.Club }, { 'S', Suit.Spade } };
            // "D13-" gives Diamond 13: the first character picks the suit, the open or closed
            // marker is trimmed and the rest parsed. An unknown suit letter throws
            // KeyNotFoundException.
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
                // Each spec needs a colon; without one, parts[1] throws.
                string[] parts = spec.Split(':');
                foreach (string c in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Card card = Get(c);
                    laid.Add(card);
                    // A card written without "+" is laid closed, the same as "-".
                    DeckManager.TakeDealerCardToDeck(card.cardId, c.EndsWith("+") ? CardTurnState.Open : CardTurnState.Close, decks[parts[0].Trim()].Id);
                }
            }
            // Every card not named goes closed to the stock, so the table always holds all cards
            // after a Lay.
            foreach (Card card in CardManager.GetCards().Where(c => !laid.Contains(c)))
                DeckManager.TakeDealerCardToDeck(card.cardId, CardTurnState.Close, decks["DeckP"].Id);
            foreach (Deck deck in decks.Values)
                deck.ResetShape();
            Frames(0.5f);
        }

        static string Top(Deck deck, int count = 1)
        {
            // The last count cards, kept bottom first: "A+ B+ C+" with count 2 gives "B+ C+".
            return Cards(deck).Split(' ').Reverse().Take(count).Reverse().Aggregate((a, b) => a + " " + b);
        }

        // ---------- jobs ----------

        [Fact]
        public void NewGameDealsThroughTheTaskQueueAndDealsAgain()
        {
            // Klondike's 28 dealt cards are 1 + 2 + ... + 7, leaving 52 - 28 = 24 in the stock.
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
                Assert.Equal(i, pile.Count);
                Assert.Equal(CardTurnState.Open, pile.TopCard().State);
                Assert.All(pile.CardList.Take(i - 1), c => Assert.Equal(CardTurnState.Close, c.State));
            }
            Assert.Equal(24, decks["DeckP"].Count);
            string first = Table();
            // The same seed deals again, so the table string must match; SetupNewGame and a tap
            // then deal a different table, still with 52 cards.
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
            // S8 is black on a red 9 and D7 red on a black 8, so both moves are legal; H4 onto D13
            // is not, and C2 lies closed under H13.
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

                // Tap on a card, then tap on the target: D7 goes onto S8 without a drag.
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
                // The failed move is counted when the card is released, before Settle, and the
                // card then goes back within one unit of where it started.
                Assert.Equal(1, failedMoves);
                Settle();
                Assert.Equal("H4+", Cards(decks["DeckK4"]));
                Assert.True((h4.WorldPosition - home).magnitude < 1f);

                Tap(At(Get("C2")));
                Assert.Equal(1, failedPicks);
                Frames(0.1f);
                // A refused pick still tilts the card for a moment; Settle brings it back to 0.
                Assert.NotEqual(0f, Get("C2").LocalRotation);
                Settle();
                Assert.Equal(0f, Get("C2").LocalRotation);
                // Three moves count: the drag, the tap-tap move and the stock tap; the refused
                // move and pick do not.
                Assert.Equal(3, GameStateManager.Instance.MoveCount);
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
            // Draw 3 takes the top three of 24, which are order.Skip(21); they land on the waste
            // in reverse, the stock's top card at the bottom.
            Assert.Equal(order.Skip(21).Reverse(), waste.CardList);
            // One tap plus seven more is 8 × 3 = 24 cards, emptying the stock.
            for (int i = 1; i < 8; i++)
            {
                Tap(At(pack));
                Settle();
            }
            Assert.Equal(0, pack.Count);
            Assert.All(waste.CardList, c => Assert.Equal(CardTurnState.Open, c.State));
            Tap(At(pack));
            Settle();
            // A tap on the empty stock turns the waste back in its original order, all closed, and
            // records one turn; undo takes the turn back.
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
            // The score is set after the Lay; the move and its undo take it from 50 to 40.
            GameStateManager.Instance.Scores = 50;
            Drag(At(Get("S8")), At(decks["DeckK2"]));
            Settle();
            Assert.Equal("D13+", Cards(decks["DeckK1"]));
            game.HintButton();
            var hinted = Object.FindObjectsOfType<HintMark>().Select(h => h.card).ToList();
            // The three hints are D7 onto S8, D13 to an empty column and the stock's top card; the
            // marks are gone after 5 s.
            Assert.Equal(3, hinted.Count);
            Assert.Contains(Get("D7"), hinted);
            Assert.Contains(Get("D13"), hinted);
            Assert.Contains(decks["DeckP"].TopCard(), hinted);
            Frames(5f);
            Assert.Empty(Object.FindObjectsOfType<HintMark>());
            game.UndoButton();
            Settle();
            // Undo also closes D13 again, the turn that came with the move.
            Assert.Equal("D13- S8+", Cards(decks["DeckK1"]));
            Assert.Equal("H9+", Cards(decks["DeckK2"]));
            Assert.Equal(1, GameStateManager.Instance.UndoCount);
            Assert.Equal(40, GameStateManager.Instance.Scores);
        }

        static string Run(char suit, int from, int to, char state = '+')
        {
            // Run('D', 1, 3) gives "D1+ D2+ D3+"; pass '-' to lay them closed.
            return string.Join(" ", Enumerable.Range(from, to - from + 1).Select(r => suit.ToString() + r + state));
        }

        [Fact]
        public void AutoCompleteSolvesAnOpenTableAndTheWinIsReportedAndCelebrated()
        {
            Klondike();
            Deal(3);
            // Foundations stand at D12, H12, C12 and S10, so placing S11 leaves only open Kings
            // and S12 for auto-complete.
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
            // The game passes through exactly two states: auto-solve, then solved.
            Assert.Equal(new[] { GameState.AutoSolve, GameState.Solved }, states);
            Assert.True(game.IsGameSolved());
            Assert.All(Names("DeckA", 4), n => Assert.Equal(13, decks[n].Count));
            // The mode's solved-deals statistic goes up by one.
            Assert.Equal(before + 1, solved.GetDoubleValue());
            Frames(2.5f);
            Assert.Equal(GameState.WinAnimation, game.GameState);
            // After 2.5 s the win animation shows all 52 cards as sprites; after 10 more seconds
            // the results dialog is up and the sprites are gone.
            Assert.Equal(52, Object.FindObjectsOfType<CardSprite>().Length);
            Assert.NotNull(FigureAnimator.Current);
            Frames(10f);
            Assert.Equal(GameState.ShowResults, game.GameState);
            Assert.Empty(Object.FindObjectsOfType<CardSprite>());
            Press(Object.FindObjectOfType<SingleResultDialog>().transform.Find("Close"));
            Assert.Equal(GameState.WaitDeal, game.GameState);
        }

        /// <summary>
        /// Indexed by rank 1 to 13, so RankText[1] is "A" and RankText[13] is "K"; ranks never read
        /// index 0.
        /// </summary>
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
            // 52 cards less 1 base card, 13 in the reserve and 4 in the columns leave 34 in the
            // stock.
            Assert.Equal(34, decks["DeckP"].Count);

            var others = CardManager.GetCards().Where(c => c.Rank != baseCard.Rank).Take(5).Select(Name).ToArray();
            // Same rank as the base card in another suit, so it may start a second foundation.
            string fellow = (baseCard.Suit == Suit.Heart ? "S" : "H") + baseCard.Rank;
            Lay("DeckA1: " + Name(baseCard) + "+", "DeckK1: " + fellow + "+", "DeckR: " + others[0] + "- " + others[1] + "+",
                "DeckK2: " + others[2] + "+", "DeckK3: " + others[3] + "+", "DeckK4: " + others[4] + "+");
            Drag(At(Get(fellow)), At(decks["DeckA2"]));
            Settle();
            Assert.Equal(fellow + "+", Cards(decks["DeckA2"]));
            // The emptied DeckK1 is refilled with the reserve's top card, others[1], and others[0]
            // lies open beneath.
            Assert.Equal(others[1] + "+", Cards(decks["DeckK1"]));
            Assert.Equal(others[0] + "+", Cards(decks["DeckR"]));
            string table = Table();
            // The engine is paused before the restart, and the reloaded game must show the same
            // table, base rank and foundation marks.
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
            // Seven columns of 7 make 49, and the three fellows on DeckA1 to DeckA3 make 52, so
            // DeckA4 and the stock stay empty.
            Assert.All(Names("DeckK", 7), n => Assert.Equal(7, decks[n].Count));
            Assert.All(Names("DeckA", 3), n => Assert.Equal(rank, decks[n].TopCard().Rank));
            Assert.Equal(0, decks["DeckA4"].Count);
            Assert.Equal(0, decks["DeckP"].Count);
            Assert.Equal(rank, GameObject.Find("RulesAces").GetComponent<DeckRuleBasicGame>().RankStartWith);
            // Columns start one rank below the base, wrapping 1 to 13: a beak of 1 gives 13, a
            // beak of 5 gives 4.
            Assert.Equal(rank == 1 ? 13 : rank - 1, GameObject.Find("RulesKings").GetComponent<DeckRuleBasicGame>().RankStartWith);
            Assert.Equal(rank, GameStateManager.Instance.GetParameter("RulesKingsBaseValue", 0));
            Card fellow = decks["DeckA1"].TopCard();
            // (r + 12) % 13 + 1 keeps ranks in 1 to 13: r = 14 gives 1, r = 13 gives 13.
            Func<int, string> same = r => fellow.Suit.ToString()[0] + ((r + 12) % 13 + 1).ToString();
            Assert.True(decks["DeckA1"].CanBePlaceCards(new[] { Get(same(rank + 1)) }));
            Assert.False(decks["DeckA1"].CanBePlaceCards(new[] { Get(same(rank + 2)) }));
            // The empty fourth foundation takes only a card of the base rank, such as the beak.
            Assert.True(decks["DeckA4"].CanBePlaceCards(new[] { beak }));
            Assert.False(decks["DeckA4"].CanBePlaceCards(new[] { Get(same(rank + 1)) }));
        }

        [Fact]
        public void ContinueLaterSavesTheGameAndTheNextStartLoadsIt()
        {
            Klondike();
            Deal(4);
            Tap(At(decks["DeckP"]));
            Settle();
            // After the stock tap and 3 s of play, pausing writes the save file checked next.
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
            // The game time is kept with at most 1.5 s added by the new run, and the save file is
            // gone once loaded.
            Assert.InRange(state.GameTime, time, time + TimeSpan.FromSeconds(1.5));
            Assert.False(System.IO.File.Exists(file));
            // Undo still works after the restart: the stock gets its card back from the waste.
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
            // Recording starts from a reset demo, before the dealing tap, so the deal and three
            // stock taps are recorded.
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
            Assert.Equal(3, lines.Count(l => l == "[W]"));

            // Replayed as the demo set-up does it, from the recording just made.
            game.SetupNewGame();
            demo.LoadGameR();
            demo.State = AutoPlayState.Play;
            DeckManager.DestroyCards();
            // The replay refills the deck from the recorded seed and dealer range, so it starts
            // from the same deal as the recording.
            dealer.FillDeck(demo.Seed, true, demo.DealerMin, demo.DealerMax);
            Frames(1f);
            Tap(At(decks["DeckP"]));
            // At most 400 frames of 0.05 s, 20 s, for the replay to end.
            for (int i = 0; i < 400 && !demo.IsEnded; i++)
                Frames(0.05f);
            Assert.Equal(AutoPlayState.Ended, demo.State);
            Settle();
            Assert.Equal(recorded, Table());
        }

        [Fact]
        public void DemoModePlaysTheShippedRecordingWithoutThePlayer()
        {
            Klondike();
            GameManager.AutoPlay = true;
            Frames(1.5f);
            Assert.Equal(AutoPlayState.Play, AutoPlayControl.Instance.State);
            // While the demo plays, the game refuses the player's touches.
            Assert.False(game.AcceptTouches());
            // At most 2000 frames, 100 s of engine time, for the demo to finish.
            for (int i = 0; i < 2000 && AutoPlayControl.Instance.State == AutoPlayState.Play; i++)
                Frames(0.05f);
            Assert.Equal(AutoPlayState.Ended, AutoPlayControl.Instance.State);
            Settle();
            // The demo must always end on the same table: both foundations, DeckK1, the top two
            // cards of DeckK5 and the whole waste are compared.
            Assert.Equal("H1+|S1+ S2+|S13+|H10+ S9+|C4+ C8+ C6+", string.Join("|", new[] { "DeckA1", "DeckA2", "DeckK1" }.Select(n => Cards(decks[n])))
                + "|" + Top(decks["DeckK5"], 2) + "|" + Cards(decks["DeckW"]));
            // The first button of the box that follows the demo is pressed, and auto-play is off
            // afterwards.
            Choose(0);
            Assert.False(GameManager.AutoPlay);
        }

        [Fact]
        public void EffectsMessagesSoundsAndScoresAnswerTheGameEvents()
        {
            // Five seconds of mono audio at 44100 Hz, long enough to be still playing when
            // checked.
            var clip = AudioClip.Create("place", 44100 * 5, 1, 44100, false);
            // Matches moves whose target pile belongs to the foundations group, so moves between
            // columns trigger nothing.
            var toAces = new GroupMatch { MatchType = GroupMatchType.And, GroupType = EffectGroup.TargetDeck, GroupName = "GroupAces" };
            AudioSource sound = null;
            Klondike(more: () =>
            {
                // The first effect and score entries are for the second card of a run; a single card skips them and takes the next.
                Add<GameEffectManager>(Child("Effects")).EffectEntries.AddRange(new[] { 1, -1 }.Select(index => new GameEffectManager.EffectEntry
                {
                    Event = GameEffectManager.GameEvent.CardMoveEnded, Position = EffectPosition.TargetDeck, GameState = GameState.Play,
                    CardIndex = index, Matches = new[] { toAces }, Effects = new[] { Resources.Load<GameEffect>(Data + "MoveEffect") }
                }));
                Add<GameMessageManager>(Child("Messages")).MessageEntries.Add(new GameMessageManager.MessageEntry
                {
                    Event = GameMessageManager.GameEvent.CardMoveFailed, GameState = GameState.Play, CardIndex = -1,
                    Matches = new GroupMatch[0], Message = "Not there", MessageType = GameMessageManager.MessageType.Notification
                });
                var sounds = Child("Sounds");
                sound = sounds.AddComponent<AudioSource>();
                Add<GameSoundManager>(sounds).SoundEntries.Add(new GameSoundManager.SoundEntry
                {
                    Event = GameSoundManager.GameEvent.CardMoveEnded, GameState = GameState.Play, CardIndex = -1,
                    Matches = new[] { toAces }, Sound = clip
                });
                // Timed score loss comes only every 1000 s, so time does not change the scores
                // checked below.
                Add<GameScoreManager>(Child("Scores"), m => m.SubScoreEverySeconds = 1000).ScoreEntries.AddRange(new[] { 1, -1 }.Select(index => new GameScoreManager.ScoreEntry
                {
                    Event = GameScoreManager.GameEvent.CardMoveEnded, GameState = GameState.Play, CardIndex = index, Rank = -1,
                    Suit = Suit.Any, Matches = new[] { toAces }, Score = 10
                }));
            });
            Deal(3);
            Lay("DeckK1: H1+", "DeckK2: S5+", "DeckK3: H9+", "DeckK4: C9+");
            GameStateManager.Instance.Scores = 100;
            // S5 onto H9 is a legal column move, so no effect and no sound may follow; S5 onto C9
            // then fails and shows the message.
            Drag(At(Get("S5")), At(decks["DeckK3"]));
            Settle();
            Assert.Null(Object.FindObjectOfType<GameEffect>());
            Assert.False(sound.isPlaying);
            Drag(At(Get("S5")), At(decks["DeckK4"]));
            Assert.Equal("Not there", Object.FindObjectOfType<ZalveTia.NotifyPanel>().textNotify.text);
            Drag(At(Get("H1")), At(decks["DeckA1"]));
            Settle();
            var effect = Object.FindObjectOfType<GameEffect>();
            Assert.Equal(decks["DeckA1"].transform.position.x, effect.transform.position.x);
            Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);
            Assert.True(sound.isPlaying);
            // A single card onto a foundation matches one score entry: 100 + 10 = 110; the undo
            // then leaves 90.
            Assert.Equal(110, GameStateManager.Instance.Scores);
            game.UndoButton();
            Settle();
            Assert.Equal(90, GameStateManager.Instance.Scores);
        }

        [Fact]
        public void SpideretteDealsOnlyWithoutEmptyPilesAndUndoesDealsAndFinishedSuits()
        {
            Spiderette();
            Deal(8);
            Deck pack = decks["DeckP"];
            string dealt = Table();
            Tap(At(pack));
            Settle();
            // The deal leaves 24 cards in the stock, and one tap deals one to each of 7 piles: 24
            // - 7 = 17.
            Assert.Equal(17, pack.Count);
            Assert.All(Names("DeckK", 7), n => Assert.Equal(CardTurnState.Open, decks[n].TopCard().State));
            game.UndoButton();
            Settle();
            Assert.Equal(dealt, Table());

            // The reversed run puts S13 at the bottom of DeckK1 and S2 on top, so S1 completes the
            // suit.
            Lay("DeckK1: " + Run('S', 2, 13).Split(' ').Reverse().Aggregate((a, b) => a + " " + b), "DeckK2: H5- S1+",
                "DeckK3: H7+", "DeckK4: H8+", "DeckK5: H9+", "DeckK6: H10+", "DeckK7: H11+");
            Drag(At(Get("S1")), At(decks["DeckK1"]));
            Settle();
            Assert.Equal(Run('S', 1, 13), Cards(decks["DeckA1"]));
            Assert.Equal(0, decks["DeckK1"].Count);
            int failed = 0;
            OnDeckFailed deckFailed = d => failed++;
            CardGameSetup.OnDeckFailed += deckFailed;
            Tap(At(pack));
            CardGameSetup.OnDeckFailed -= deckFailed;
            Settle();
            Assert.Equal(1, failed);
            // The laid cards are 12 + 2 + 5 = 19, so 52 - 19 = 33 stay in the stock, unchanged by
            // the refused deal.
            Assert.Equal(33, pack.Count);
            // One undo takes back both the collected suit and the move, and H5 is closed again
            // under S1.
            game.UndoButton();
            Settle();
            Assert.Equal(0, decks["DeckA1"].Count);
            Assert.Equal(12, decks["DeckK1"].Count);
            Assert.Equal("H5- S1+", Cards(decks["DeckK2"]));
        }

        [Fact]
        public void RulesDecideWhatMayBeTakenAndWhereItMayGo()
        {
            Klondike();
            Deal(3);
            Lay("DeckK1: C5- H9+ S8+ D7+", "DeckK2: S10+", "DeckK3: D10+", "DeckA1: D1+", "DeckW: C2+ H13+");
            Func<string, Card[]> take = name =>
            {
                var picked = new List<Card>();
                Card card = Get(name);
                // CanBeTakeCards fills picked with the cards that come along; null means the pick
                // is refused.
                return card.CurrDeck.CanBeTakeCards(card, picked) ? picked.ToArray() : null;
            };
            // A move is legal only when both the pile's own rule and the check against the source
            // pile allow it.
            Func<string, Card[], bool> place = (deck, cards) => decks[deck].CanBePlaceCards(cards) && decks[deck].CanBePlacedOnTarget(cards[0].CurrDeck, cards);
            Card[] run = take("H9");
            Assert.Equal("H9 S8 D7", string.Join(" ", run.Select(Name)));
            // C5 is closed, and C2 lies under H13 on the waste, so neither may be taken; the stock
            // gives its top card alone.
            Assert.Null(take("C5"));
            Assert.Null(take("C2"));
            Assert.Single(take(Name(decks["DeckP"].TopCard())));
            // The red 9 run goes on black S10, not on red D10, and not on a foundation, which
            // takes one card at a time.
            Assert.True(place("DeckK2", run));
            Assert.False(place("DeckK3", run));
            Assert.False(place("DeckA1", run));
            Assert.True(place("DeckK4", take("H13")));
            Assert.False(place("DeckK4", take("D7")));
            // DeckA1 holds D1, so only D2 fits; an empty foundation takes only an Ace.
            Assert.True(place("DeckA1", new[] { Get("D2") }));
            Assert.False(place("DeckA1", new[] { Get("C2") }));
            Assert.False(place("DeckA1", new[] { Get("D3") }));
            Assert.False(place("DeckA2", new[] { Get("D2") }));
            Assert.True(place("DeckA2", new[] { Get("S1") }));
            Assert.False(place("DeckW", new[] { Get("D7") }));
            Assert.False(place("DeckP", new[] { Get("D7") }));
        }

        [Fact]
        public void SaveAndLoadSlotsKeepAGameThroughTheDialogs()
        {
            Klondike(more: () => Add<GameCamera>(Child("GameCamera")));
            Deal(6);
            Tap(At(decks["DeckP"]));
            Settle();
            string saved = Table();
            game.LoadGameMenu();
            // The second button of the menu box leads to the save dialog, which writes slot 0
            // together with its snapshot image.
            Choose(1);
            Press(Object.FindObjectOfType<SaveGameDialog>().transform.Find("SaveGame"));
            Frames(0.5f);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "SaveGame_Klondike_Draw1_0.txt")));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "snapshot_0.png")));
            Assert.Equal(DateTime.Today, GameStateManager.Instance.GetSlotInfo(0).DateTime.Date);
            Assert.Equal(GameState.Play, game.GameState);
            Tap(At(decks["DeckP"]));
            Settle();
            Assert.NotEqual(saved, Table());

            game.LoadGameMenu();
            // The first button twice, then the load button, bring back slot 0 and the table saved
            // there.
            Choose(0);
            Choose(0);
            Press(Object.FindObjectOfType<LoadGameDialog>().transform.Find("LoadGame"));
            Settle();
            Assert.Equal(saved, Table());
        }
    }
}
