/*
 * Builds War and Video Poker tables entirely in code from Resources prefabs and hand-added
 * components, then plays them through simulated screen taps and stepped engine frames, checking
 * pile contents, coins, dialog text and mode statistics. BeginScene must run first, because Child
 * and Pile parent everything under root, which stays inactive until every field is wired and is
 * then switched on. The root, decks and game fields are shared by all helpers: Pile registers each
 * deck by name in decks, Lay and Stack rearrange cards in those decks, and Settle watches game to
 * know when a round has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardGameSystem;
using CardGameSystem.Theme;
using CyveTix.Game.Data;
using EldeTo;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Tasks = CardGameSystem.TaskManager;

namespace Game.Tests
{
    // War (both modes) and Video Poker, on tables built as their scenes hold them.
    public class WarPokerTests : EngineTest
    {
        /// <summary>
        /// Prefix of the Resources folder that holds the Deck, Card, DeckSetup and DealerData
        /// assets.
        /// </summary>
        const string Data = "CardGame/";

        GameObject root;
        /// <summary>
        /// Every pile made by Pile, keyed by its name; Lay, Hand and the assertions look piles up
        /// here.
        /// </summary>
        readonly Dictionary<string, Deck> decks = new Dictionary<string, Deck>();
        /// <summary>
        /// The manager under test; Settle and NextRound read its GameState, and Poker also sets it
        /// to the poker manager.
        /// </summary>
        CardGameSetup game;

        /// <summary>
        /// Poker connects the "player" inventory, so it is disconnected and the inventory list is
        /// cleared before the base teardown runs.
        /// </summary>
        public override void Dispose()
        {
            Inventory.Disconnect();
            Inventory.inventories.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Adds a component and lets the caller set its fields before it is returned.
        /// </summary>
        static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (set != null)
                set(c);
            return c;
        }

        GameObject Child(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            // With no parent given, the object goes under root; false keeps local coordinates as
            // given rather than preserving world placement.
            go.transform.SetParent((parent ?? root).transform, false);
            return go;
        }

        static TextMeshProUGUI Text(GameObject go)
        {
            return go.AddComponent<TextMeshProUGUI>();
        }

        Deck Pile(string name, float x, float y)
        {
            // Each pile is a new instance of the Deck prefab, placed in root-local pixels.
            var deck = Object.Instantiate(Resources.Load<Deck>(Data + "Deck"));
            deck.name = name;
            deck.transform.SetParent(root.transform, false);
            deck.transform.localPosition = new Vector3(x, y, 0f);
            // Ids follow creation order (0, 1, 2...), and Lay passes these ids to DeckManager to
            // reach the right pile.
            deck.Id = decks.Count;
            decks[name] = deck;
            return deck;
        }

        /// <summary>
        /// Straight line from (0,0) to (1,1) with slope 1 at both ends, used for every move, turn,
        /// scale and blink curve so the animations follow a plain ramp.
        /// </summary>
        static readonly AnimationCurve Linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

        void BeginScene()
        {
            Screen.SetResolution(1920, 1080, false);
            // Drains any work count left over from an earlier test so the task manager starts
            // idle.
            while (Tasks.IsWorking)
                Tasks.DecWork();
            Tasks.Instance.Reset();
            AutoPlayControl.Instance.State = AutoPlayState.None;
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            // An orthographic size of 540 is half of the 1080 height, so one world unit is one
            // screen pixel and the pile positions below are pixel offsets from the centre.
            Add<Camera>(cam, c => c.orthographicSize = 540f);
            new GameObject("EventSystem", typeof(EventSystem));
            // Waits at most 200 frames of 0.1 s for the themes to load before the table is built.
            for (int i = 0; i < 200 && !ThemeManager.Instance.ThemesAreReady; i++)
                EngineLoop.Frame(0.1f);
            root = new GameObject("Scene");
            // Kept inactive so the table components are not activated until all their fields have
            // been assigned; War and Poker activate it at the end.
            root.SetActive(false);
            var playground = Child("Playground");
            playground.AddComponent<RectTransform>();
            Add<Playground>(playground);
        }

        GameObject Manager()
        {
            var gm = Child("GameManager");
            // A world-space canvas of the full 1920x1080 size, rendered by the main camera, hosts
            // the control and manager components.
            gm.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            Add<Canvas>(gm, c => { c.renderMode = RenderMode.WorldSpace; c.worldCamera = Camera.main; });
            return gm;
        }

        // War: the pack is the tie pile in the middle; each side has a base, a win pile and two wall places.
        void War(WarControl.Mode mode)
        {
            BeginScene();
            Deck pack = Pile("BaseDeck", 0f, 0f);
            foreach (int p in new[] { 1, 2 })
            {
                // Player 1 sits below the middle (y = -350), player 2 above it (y = 350).
                float y = p == 1 ? -350f : 350f;
                Pile("Player" + p + "Base", -600f, y);
                Pile("Player" + p + "Win", 600f, y);
                Pile("Player" + p + "Wall0", -200f, y);
                Pile("Player" + p + "Wall1", 200f, y);
            }
            var dealer = Child("Dealer");
            dealer.AddComponent<AudioSource>();
            Add<Dealer>(dealer, d =>
            {
                d.BasicCard = Resources.Load<Card>(Data + "Card");
                d.deck = pack;
                d.deckSetup = Resources.Load<DeckSetup>(Data + "DeckSetup_52");
                d.DealerData = Resources.Load<DealerData>(Data + "DealerData_War");
            });
            Add<WarReporter>(Child("Reporter"));
            // Each player panel gets a TextMeshPro text on its own object; the first test reads
            // the win count from it.
            Func<string, WarPlayerInfo> panel = n => Add<WarPlayerInfo>(Child(n), i => i.textInfo = Text(i.gameObject));
            var gm = Manager();
            Add<WarControl>(gm, w =>
            {
                w.mode = mode;
                // One shared linear curve for all three card animations.
                w.CardMoveCurve = w.CardTurnCurve = w.CardScaleCurve = Linear;
                w.BaseDeck = pack;
                w.Player1Base = decks["Player1Base"];
                w.Player1Win = decks["Player1Win"];
                w.Player1Wall = new[] { decks["Player1Wall0"], decks["Player1Wall1"] };
                w.Player2Base = decks["Player2Base"];
                w.Player2Win = decks["Player2Win"];
                w.Player2Wall = new[] { decks["Player2Wall0"], decks["Player2Wall1"] };
                w.PanelP1 = panel("PanelP1");
                w.PanelP2 = panel("PanelP2");
            });
            game = Add<WarGameManager>(gm, g => g.GameModeId = mode.ToString());
            root.SetActive(true);
            // After a second of frames the table must be waiting for a deal with the full pack of
            // 52 in the middle.
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
            Assert.Equal(52, pack.Count);
            // Tapping the pack deals it out; the two bases must hold 26 cards each.
            Tap(At(pack));
            Settle();
            Assert.Equal(26, decks["Player1Base"].Count);
            Assert.Equal(26, decks["Player2Base"].Count);
        }

        void Frames(float seconds)
        {
            // Runs the engine for the given time in steps of 0.05 s.
            EngineLoop.Run(seconds, 0.05f);
        }

        void Settle()
        {
            // Gives the table up to 30 simulated seconds in 0.05 s steps.
            for (float t = 0f; t < 30f; t += 0.05f)
            {
                EngineLoop.Frame(0.05f);
                // Once the game is in Play with no task busy or working, one more second is run
                // and busy is checked again, so work that starts just after the first idle frame
                // is still waited for.
                if (game.GameState == GameState.Play && !Tasks.Instance.IsBusy && !Tasks.IsWorking)
                {
                    Frames(1f);
                    if (!Tasks.Instance.IsBusy)
                        return;
                }
            }
            // Reaching this point means 600 steps passed without a quiet Play state.
            Assert.Fail("table did not settle but is in " + game.GameState);
        }

        static Vector2 At(Card card)
        {
            // Screen point of a card, as a tap at it would need.
            return Camera.main.WorldToScreenPoint(card.transform.position);
        }

        static Vector2 At(Deck deck)
        {
            Card top = deck.TopCard();
            // Aims at the top card, or at the pile itself when it is empty.
            return top != null ? At(top) : (Vector2)Camera.main.WorldToScreenPoint(deck.transform.position);
        }

        void Tap(Vector2 screen)
        {
            // Each tap is followed by 0.1 s of frames so the click is processed before the next
            // step.
            PointerInput.Click(screen);
            Frames(0.1f);
        }

        static string Name(Card c)
        {
            // First letter of the suit name followed by the rank number, e.g. a heart of rank 13
            // gives "H13".
            return c.Suit.ToString()[0] + c.Rank.ToString();
        }

        static string Cards(Deck deck)
        {
            return string.Join(" ", deck.CardList.Select(Name));
        }

        static string Top(Deck deck, int count)
        {
            // CardList holds its top at the end, so the last count entries are the top cards,
            // listed bottom first.
            return string.Join(" ", deck.CardList.Skip(deck.Count - count).Select(Name));
        }

        static Card Get(string card)
        {
            // Reads the notation made by Name: "S1" is the spade of rank 1.
            var suits = new Dictionary<char, Suit> { { 'D', Suit.Diamond }, { 'H', Suit.Heart }, { 'C', Suit.Club }, { 'S', Suit.Spade } };
            return CardManager.Get(suits[card[0]], int.Parse(card.Substring(1)));
        }

        // Puts the named cards closed into the piles, bottom first; every other card is shared out to the win piles.
        void Lay(params string[] piles)
        {
            // Every pile is emptied first, so all 52 cards are back with the dealer.
            foreach (Deck deck in decks.Values)
                deck.RemoveAllCards();
            var laid = new HashSet<Card>();
            foreach (string spec in piles)
            {
                string[] parts = spec.Split(':');
                foreach (string c in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    laid.Add(Get(c));
                    // Each named card is moved face down onto its pile in the order written, so
                    // the last one listed ends on top.
                    DeckManager.TakeDealerCardToDeck(Get(c).cardId, CardTurnState.Close, decks[parts[0]].Id);
                }
            }
            int n = 0;
            // The cards left over are sent alternately to Player1Win and Player2Win, so the table
            // always holds all 52 cards.
            foreach (Card card in CardManager.GetCards().Where(c => !laid.Contains(c)))
                DeckManager.TakeDealerCardToDeck(card.cardId, CardTurnState.Close, decks["Player" + (n++ % 2 + 1) + "Win"].Id);
            foreach (Deck deck in decks.Values)
                deck.ResetShape();
            Frames(0.5f);
        }

        // One War round: the player taps his base, both top cards are laid open and compared.
        void Round()
        {
            Tap(At(decks["Player1Base"]));
            Settle();
        }

        [Fact]
        public void WarRoundsAreWonLostAndTiedAndTheGameEndsWithTheWinner()
        {
            War(WarControl.Mode.War);
            // The War mode's win statistic is read before and after play to check that one win is
            // added.
            var won = GameSystem.GetModeWithId("War").GetStatisticsValueData("Mode_WarWinned");
            double before = won.GetDoubleValue();
            // Tops are S13 against D5, then S3 against C1, C9 against H9, and H1 against D13.
            Lay("Player1Base: H1 C9 S3 S13", "Player2Base: D13 H9 C1 D5");
            int p1 = decks["Player1Win"].Count, p2 = decks["Player2Win"].Count;
            Round();
            // Round one: the king beats the five and both land on player 1's win pile.
            Assert.Equal("S13 D5", Top(decks["Player1Win"], 2));
            Assert.Equal(p1 + 2, decks["Player1Win"].Count);
            Assert.Equal((p1 + 2).ToString(), GameObject.Find("PanelP1").GetComponent<WarPlayerInfo>().text);
            Round();
            // Round two: the ace (C1) beats the three, so ace counts high.
            Assert.Equal(p2 + 2, decks["Player2Win"].Count);
            Round();
            // Round three: the nines tie and both go to the middle pile.
            Assert.Equal("C9 H9", Cards(decks["BaseDeck"]));
            Assert.Equal(p2 + 2, decks["Player2Win"].Count);
            Assert.Null(Object.FindObjectOfType<WinnerDialog>());
            Round();
            Assert.Equal(0, decks["BaseDeck"].Count);
            // Round four: H1 beats D13 and player 1 takes both plus the two tied nines, four cards
            // in all, so six more than before.
            Assert.Equal(p1 + 6, decks["Player1Win"].Count);

            var dialog = Object.FindObjectOfType<WinnerDialog>();
            Assert.NotNull(dialog);
            Assert.Equal((p1 + 6).ToString(), dialog.player1Cards.text);
            Assert.Equal(ScriptLocalization.Winner, dialog.player1Win.text);
            Assert.Equal(ScriptLocalization.Loser, dialog.player2Win.text);
            // With the bases empty the game ends and player 1 holds one win.
            Assert.Equal("1", dialog.player1Total.text);
            Assert.Equal(1, WarControl.IsWin);
            Assert.Equal(before + 1, won.GetDoubleValue());

            dialog.Close();
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
            // Closing the dialog returns the table to waiting for a deal with all 52 cards back in
            // the middle.
            Assert.Equal(52, decks["BaseDeck"].Count);
        }

        [Fact]
        public void War2LaysTwoCardsAndOnlyTheFlippedOnesCount()
        {
            War(WarControl.Mode.War2);
            // In War2 the two top cards of each base go to the walls: S1 and H4 for the player,
            // S13 and C13 for the CPU.
            Lay("Player1Base: C2 D12 H4 S1", "Player2Base: D3 H3 C13 S13");
            int p1 = decks["Player1Win"].Count;
            Tap(At(decks["Player1Base"]));
            Settle();
            Assert.Equal("S1", Cards(decks["Player1Wall0"]));
            Assert.Equal("H4", Cards(decks["Player1Wall1"]));
            Assert.Equal("S13", Cards(decks["Player2Wall0"]));
            Assert.Equal("C13", Cards(decks["Player2Wall1"]));
            // The player flips the four: the CPU's king beats it, and all four cards are the CPU's.
            Tap(At(decks["Player1Wall1"]));
            Settle();
            Assert.Equal(0, decks["Player1Wall0"].Count + decks["Player1Wall1"].Count + decks["Player2Wall0"].Count);
            Assert.Equal(p1, decks["Player1Win"].Count);
            // The four names are sorted ordinally so the check does not depend on the order the
            // cards land in.
            Assert.Equal("C13 H4 S1 S13", string.Join(" ", Top(decks["Player2Win"], 4).Split(' ').OrderBy(s => s, StringComparer.Ordinal)));
            // The next round the player flips the queen against a three and takes all four.
            Tap(At(decks["Player1Base"]));
            Settle();
            Tap(At(decks["Player1Wall0"]));
            Settle();
            Assert.Equal(p1 + 4, decks["Player1Win"].Count);
        }

        // ---------- Video Poker ----------

        PokerGameManager poker;
        /// <summary>
        /// The Video Poker draw pile, at the top of the table; five hand piles lie in a row below
        /// it.
        /// </summary>
        Deck pack;

        void Poker(int coins)
        {
            // The coins come from the connected "player" inventory, which Dispose disconnects
            // again.
            Inventory.Connect("player");
            MoneyManager.Instance.Money = coins;
            BeginScene();
            pack = Pile("DeckP", 0f, 300f);
            Deck[] hand = Enumerable.Range(0, 5).Select(i => Pile("Hand" + i, -600f + 300f * i, -200f)).ToArray();
            var dealer = Child("Dealer");
            dealer.AddComponent<AudioSource>();
            Add<PokerDealer>(dealer, d =>
            {
                d.BasicCard = Resources.Load<Card>(Data + "Card");
                d.deck = pack;
                d.deckSetup = Resources.Load<DeckSetup>(Data + "DeckSetup_52");
                d.targetDecks = hand;
            });
            Add<VideoPokerReporter>(Child("Reporter"));
            var results = Child("Results");
            results.AddComponent<AudioSource>();
            Add<VideoPokerResultListener>(results, r =>
            {
                r.winMark = Add<ImageColorBlink>(Child("WinMark", results), b => { b.gameObject.AddComponent<Image>(); b.BlinkCurve = Linear; });
                r.lostMark = Add<SpriteColorBlink>(Child("LostMark", results), b => { b.gameObject.AddComponent<SpriteRenderer>(); b.BlinkCurve = Linear; });
                r.lastWinLine = Child("LastWinLine", results).AddComponent<Image>();
                r.winParticles1 = Child("Particles1", results).AddComponent<ParticleSystem>();
                r.winParticles2 = Child("Particles2", results).AddComponent<ParticleSystem>();
                // Nine line transforms are given to the result listener.
                r.winLines = Enumerable.Range(0, 9).Select(i => Child("Line" + i, results).transform).ToArray();
            });
            var gm = Manager();
            Add<PokerControl>(gm, c =>
            {
                c.CardMoveCurve = c.CardTurnCurve = c.CardScaleCurve = Linear;
                c.decks = hand;
            });
            var info = Child("Info");
            Text(info);
            poker = Add<PokerGameManager>(gm, g =>
            {
                g.GameModeId = "VideoPoker";
                g.textWin = Text(Child("Wins"));
                g.textInfo = Add<TextBlink>(info, t => t.colorCurve = Linear);
                g.selectionPanel = Child("Selection").AddComponent<RectTransform>();
                // Five price panels and five bet buttons, each button with its own select image.
                g.pricePanels = Enumerable.Range(0, 5).Select(i => Child("Price" + i).AddComponent<RectTransform>()).ToArray();
                g.betButtons = Enumerable.Range(0, 5).Select(i => Add<BetButton>(Child("Bet" + i),
                    b => b.selectImage = Child("Select", b.gameObject).AddComponent<Image>())).ToArray();
            });
            game = poker;
            root.SetActive(true);
            Frames(1f);
            Assert.Equal(GameState.WaitDeal, game.GameState);
        }

        // The pack is stacked with these cards on top, in the order they are dealt and drawn.
        void Stack(string cards)
        {
            // Each card, from the last named to the first, is swapped into the last index, which
            // is the top; the first named ends on top and is dealt first, e.g. "A B C" leaves A on
            // top, then B, then C.
            foreach (string c in cards.Split(' ').Reverse())
                pack.SwapCard(Get(c), pack.Count - 1);
        }

        string Hand()
        {
            // One name per hand place from left to right, with "-" for an empty place.
            return string.Join(" ", Enumerable.Range(0, 5).Select(i => decks["Hand" + i].TopCard()).Select(c => c == null ? "-" : Name(c)));
        }

        // Deals the stacked cards, holds the given places, draws and waits for the payout.
        void Play(string cards, params int[] hold)
        {
            Stack(cards);
            Tap(At(pack));
            Settle();
            // The first five stacked cards are dealt into places 0 to 4; the rest are drawn in
            // order into the places not held.
            Assert.Equal(string.Join(" ", cards.Split(' ').Take(5)), Hand());
            // The bet is locked while a hand is in play.
            Assert.False(PokerControl.Instance.CanChangeBet());
            foreach (int i in hold)
                Tap(At(decks["Hand" + i]));
            // Tapping a hand place marks it as held.
            Assert.All(hold, i => Assert.True(decks["Hand" + i].Picked));
            Tap(At(pack));
            Settle();
            Frames(1f);
        }

        // After a result any tap collects the hand for the next deal.
        void NextRound()
        {
            Tap(At(decks["Hand0"]));
            for (int i = 0; i < 100 && game.GameState != GameState.WaitDeal; i++)
                Frames(0.1f);
            // Collecting the hand puts all 52 cards back into the pack and unlocks the bet.
            Assert.Equal(52, pack.Count);
            Assert.True(PokerControl.Instance.CanChangeBet());
        }

        [Fact]
        public void PokerHandsAreHeldDrawnAndPaidFromThePaytable()
        {
            Poker(100);
            var wins = GameSystem.GetModeWithId("VideoPoker").GetStatisticsValueData("Mode_PokerWins");
            double before = wins.GetDoubleValue();
            poker.BetThree();
            // The chosen bet is kept in PlayerPrefs.
            Assert.Equal(3, PlayerPrefs.GetInt("VideoPokerBet"));

            // Two kings held, three drawn: a full house pays 9 a coin.
            Play("S13 H13 C2 D7 S9 D13 H2 D2", 0, 1);
            Assert.Equal("S13 H13 D13 H2 D2", Hand());
            // 9 a coin at a bet of three pays 27, less the 3 bet, so 100 becomes 124 and the shown
            // win is +24.
            Assert.Equal(100 + 27 - 3, MoneyManager.Instance.Money);
            Assert.Equal("+24", poker.textWin.text);
            Assert.Equal(before + 1, wins.GetDoubleValue());
            NextRound();

            // A pair of tens is below jacks: the bet is lost.
            Play("S10 H10 C2 D7 S9 C5 C8 H6", 0, 1);
            // The losing hand costs the 3 coin bet: 124 becomes 121.
            Assert.Equal(124 - 3, MoneyManager.Instance.Money);
            Assert.Equal(before + 1, wins.GetDoubleValue());
            NextRound();

            // A pair of jacks gives the bet back; nothing held, five drawn.
            poker.BetOne();
            // With nothing held, H11 C11 D3 S5 H7 replace all five cards.
            Play("S2 H4 C6 D8 S10 H11 C11 D3 S5 H7");
            Assert.Equal("H11 C11 D3 S5 H7", Hand());
            // At a bet of one the pair of jacks pays back the one coin, leaving 121.
            Assert.Equal(121, MoneyManager.Instance.Money);
            NextRound();

            // All five held: the royal flush is scored without a draw and pays 4000 at five coins.
            poker.BetFive();
            Play("H10 H11 H12 H13 H1", 0, 1, 2, 3, 4);
            // With all five held nothing is drawn; 4000 are paid and the 5 coin bet is taken,
            // leaving 4116.
            Assert.Equal(121 + 4000 - 5, MoneyManager.Instance.Money);
        }

        [Fact]
        public void ABetAboveTheCoinsIsRefused()
        {
            Poker(2);
            // A bet of three with only two coins.
            poker.BetThree();
            Tap(At(pack));
            Assert.Equal(GameState.WaitDeal, game.GameState);
            Assert.Equal(52, pack.Count);
            // The tap is refused with the localized not-enough-coins notice, and nothing is dealt.
            Assert.Equal(ScriptLocalization.Not_enough_coins + "!", Object.FindObjectOfType<ZalveTia.NotifyPanel>().textNotify.text);
            poker.BetTwo();
            Tap(At(pack));
            Settle();
            // A bet of two is accepted: five cards are dealt and 47 stay in the pack.
            Assert.Equal(47, pack.Count);
        }
    }
}
