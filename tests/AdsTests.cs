/*
 * The tests drive the game's ad, purchase and rate-box flows frame by frame through EngineLoop,
 * building the objects the scenes would hold and clicking their children through PointerInput.
 * Forget clears static state that outlives a test object: the inventory connection and list, the
 * selected purchase and cloud services, and the stub store's pay switch. StartServices connects
 * the player's inventory, and the tests that buy or get paid call it before StartAds. Results are
 * read back through the mediator, the economy service, Application.openedURLs and the dates kept
 * in PlayerPrefs.
 */
using System;
using System.Linq;
using AdMediator;
using CardGameSystem;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Services;
using GameRateLibrary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Ads through the mediator and its house network (shipped MediatorSettings and HouseAdSettings), and the rate box.
    public class AdsTests : EngineTest
    {
        /// <summary>
        /// Each simulated frame is 0.1 s, so StartAds' Run(1.5f, Step) covers the 1 s house-ad load
        /// with half a second to spare.
        /// </summary>
        const float Step = 0.1f;

        public AdsTests()
        {
            // xUnit builds a new instance for each test and disposes it afterwards, so Forget runs
            // both before and after every test.
            Forget();
        }

        public override void Dispose()
        {
            Forget();
            base.Dispose();
        }

        static void Forget()
        {
            Inventory.Disconnect();
            Inventory.inventories.Clear();
            PurchaseService.SelectService(null);
            CloudService.SelectService(null);
            // A test that sets the switch and never buys would otherwise leave the next test's
            // first purchase paid.
            StandardPurchasingModule.TestPaysNextPurchase = false;
        }

        // The persistent services of the first scene, with the player's inventory connected.
        static void StartServices()
        {
            new GameObject("Services", typeof(UnityIAPService), typeof(PlayFabService), typeof(ServiceManager));
            CloudService.SelectService(PlayFabService.Name);
            EngineLoop.Frame(Step);
            Inventory.Connect("player");
        }

        // The launch scene's ad mediator: the house network and the game's listener beside it. House ads load in 1 s.
        static void StartAds()
        {
            new GameObject("AdMediator", typeof(HouseAdMediator), typeof(GameAdListener), typeof(Mediator));
            EngineLoop.Run(1.5f, Step);
        }

        static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        static void Click(Component view, string child)
        {
            // transform.Find gives null for a missing child, so a wrong child name fails here with
            // a NullReferenceException instead of at an assertion.
            PointerInput.Click(view.transform.Find(child).gameObject);
            EngineLoop.Frame(Step);
        }

        [Fact]
        public void Interstitial_EveryThirdNewGame_MutesTheMusicUntilClosed_AndTheNextIsLoaded()
        {
            new GameObject("GameSettings", typeof(GameSettings));
            StartAds();
            MusicManager.SetVolume(0.8f);

            CardGameSetup.CallOnNewGame("Klondike");
            CardGameSetup.CallOnNewGame("Klondike");
            Assert.Null(Find<AdMediatorInterstitialAdView>());
            CardGameSetup.CallOnNewGame("Klondike");
            var view = Find<AdMediatorInterstitialAdView>();
            Assert.NotNull(view);
            // The 0.8 set before the ads is checked as 0 while the interstitial shows and as 0.8
            // again once it is closed.
            Assert.Equal(0f, MusicManager.GetVolume());

            EngineLoop.Frame(Step);
            Click(view, "Ad");
            Assert.Equal("market://search?q=Sample+Game+Studio", Application.openedURLs.Last());
            Click(view, "Close");
            Assert.Null(Find<AdMediatorInterstitialAdView>());
            Assert.Equal(0.8f, MusicManager.GetVolume());
            // Closing uses up the loaded ad; three seconds of frames afterwards are enough for the
            // next one to load.
            Assert.False(Mediator.IsLoaded("main_full"));
            EngineLoop.Run(3f, Step);
            Assert.True(Mediator.IsLoaded("main_full"));
        }

        [Fact]
        public void RewardedAd_PaysItsCoin_WhichBuysTheThemeItWasWatchedFor()
        {
            StartServices();
            StartAds();
            Assert.True(Mediator.IsLoaded("main_reward"));

            // The second argument names the item the reward is for: the coin the ad pays goes
            // straight into BTheme3, which is why VC ends at 0.
            Mediator.Show("main_reward", "BTheme3");
            EngineLoop.Frame(Step);
            Click(Find<AdMediatorRewardedAdView>(), "Close");

            Assert.True(EconomyService.IsItemOwned("BTheme3"));
            Assert.Equal(0, EconomyService.GetCurrency("VC"));
            Assert.Null(Find<AdMediatorRewardedAdView>());
        }

        [Fact]
        public void AdRemover_StopsInterstitials_ButNotRewardedAds_AlsoAfterARestart()
        {
            StartServices();
            new GameObject("GameSettings", typeof(GameSettings));
            StartAds();
            // The stub store declines every purchase unless this is set, and pays only this one
            // before clearing it.
            StandardPurchasingModule.TestPaysNextPurchase = true;
            EconomyService.PurchaseItem("AdRemover", "RM");
            Assert.True(EconomyService.IsItemOwned("AdRemover"));

            for (int i = 0; i < 3; i++)
            {
                CardGameSetup.CallGameEnded(true);
            }
            Assert.Null(Find<AdMediatorInterstitialAdView>());
            Assert.False(Mediator.IsLoaded("main_full"));

            // After the reset, StartAds builds the mediator again; the checks show that the
            // removal of interstitials is still in place while rewarded ads still load.
            EngineLoop.Reset();
            StartAds();
            Assert.True(Mediator.IsAdTypeRemoved(AdType.Interstitial));
            Assert.False(Mediator.IsLoaded("main_full"));
            Assert.True(Mediator.IsLoaded("main_reward"));
        }

        [Fact]
        public void RateBox_AfterTenSessionsAndTwoDays_OpensTheStore_AndIsNotShownAgain()
        {
            // A date three days back meets the two-day condition; nine pause and resume pairs and
            // then the tenth pause give the ten sessions, and the dialog first appears on that
            // tenth pause.
            PlayerPrefs.SetString("GameRateBoxDate", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"));
            new GameObject("GameRateBox", typeof(GameRateBox));
            EngineLoop.Frame(Step);
            for (int i = 0; i < 9; i++)
            {
                EngineLoop.Pause(true);
                EngineLoop.Pause(false);
            }
            Assert.Null(Find<GameRateBoxDialog>());

            EngineLoop.Pause(true);
            var dialog = Find<GameRateBoxDialog>();
            Assert.NotNull(dialog);
            EngineLoop.Frame(Step);
            Click(dialog, "Yes");
            EngineLoop.Run(1f, Step);
            Assert.Null(Find<GameRateBoxDialog>());
            Assert.Equal("market://details?id=com.example.game", Application.openedURLs.Last());
            // Yes moves the next date a year ahead, so the last pause and resume pair shows
            // nothing.
            Assert.Equal(DateTime.Now.AddDays(365).ToString("yyyy-MM-dd"), PlayerPrefs.GetString("GameRateBoxDate"));

            EngineLoop.Pause(false);
            EngineLoop.Pause(true);
            Assert.Null(Find<GameRateBoxDialog>());
        }

        [Fact]
        public void RateBox_No_AsksAgainInAYear_AndLater_AfterHowOftenDays()
        {
            new GameObject("GameRateBox", typeof(GameRateBox));
            EngineLoop.Frame(Step);
            GameRateSettings settings = GameRateSettings.Settings;
            // No expects a date 365 days ahead, and Later expects HowOftenDays minus HowManyDays,
            // taken from the shipped settings so the test follows their values.
            foreach (var (button, days) in new[] { ("No", 365), ("Later", settings.HowOftenDays - settings.HowManyDays) })
            {
                // ShowRateBox(true) opens the dialog here without the sessions and days the
                // previous test builds up.
                GameRateBox.Instance.ShowRateBox(true);
                var dialog = Find<GameRateBoxDialog>();
                EngineLoop.Frame(Step);
                Click(dialog, button);
                EngineLoop.Run(1f, Step);
                Assert.Null(Find<GameRateBoxDialog>());
                Assert.Equal(DateTime.Now.AddDays(days).ToString("yyyy-MM-dd"), PlayerPrefs.GetString("GameRateBoxDate"));
            }
            // Neither No nor Later opens a store page.
            Assert.Empty(Application.openedURLs);
        }
    }
}
