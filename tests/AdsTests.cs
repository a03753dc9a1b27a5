using System;
using System.Linq;
using AdMediator;
using GameRateLibrary;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AdsTests : EngineTest
    {
        static void CreateMediator()
        {
            new GameObject("AdMediator", typeof(HouseAdMediator), typeof(Mediator));
        }

        [Fact]
        public void InterstitialShowsAndCloses()
        {
            CreateMediator();
            EngineLoop.Run(1.5f, 0.1f);
            Assert.True(Mediator.IsLoaded("main_full"));
            string closed = null;
            _OnAdClosed onClosed = (id, view) => closed = id;
            Mediator.OnAdClosed += onClosed;
            Mediator.Show("main_full");
            Mediator.Show("main_full");
            Assert.Null(Object.FindObjectOfType<AdMediatorInterstitialAdView>());
            Mediator.Show("main_full");
            var view = Object.FindObjectOfType<AdMediatorInterstitialAdView>();
            Assert.NotNull(view);
            EngineLoop.Frame(0.1f);
            PointerInput.Click(view.transform.Find("Close").gameObject);
            EngineLoop.Frame(0.1f);
            Mediator.OnAdClosed -= onClosed;
            Assert.Equal("main_full", closed);
            Assert.Null(Object.FindObjectOfType<AdMediatorInterstitialAdView>());
            Assert.False(Mediator.IsLoaded("main_full"));
            EngineLoop.Run(3.5f, 0.1f);
            Assert.True(Mediator.IsLoaded("main_full"));
        }

        [Fact]
        public void RewardedPaysAndRemovedTypeIsNotShown()
        {
            CreateMediator();
            EngineLoop.Run(1.5f, 0.1f);
            MediatorReward paid = null;
            _OnAdRewarded onRewarded = (id, view, reward) => paid = reward;
            Mediator.OnAdRewarded += onRewarded;
            Mediator.Show("main_reward", "x");
            EngineLoop.Frame(0.1f);
            var view = Object.FindObjectOfType<AdMediatorRewardedAdView>();
            PointerInput.Click(view.transform.Find("Close").gameObject);
            Mediator.OnAdRewarded -= onRewarded;
            Assert.Equal("VC", paid.Type);
            Assert.Equal(1, paid.Amount);

            Mediator.RemoveAdType(AdType.Interstitial);
            Assert.False(Mediator.IsLoaded("main_full"));
            EngineLoop.Reset();
            CreateMediator();
            EngineLoop.Run(3.5f, 0.1f);
            Assert.False(Mediator.IsLoaded("main_full"));
            Assert.True(Mediator.IsLoaded("main_reward"));
        }
        [Fact]
        public void RateBoxAfterSessionsAndDays()
        {
            PlayerPrefs.SetString("GameRateBoxDate", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"));
            new GameObject("GameRateBox", typeof(GameRateBox));
            EngineLoop.Frame(0.1f);
            Assert.Null(Object.FindObjectOfType<GameRateBoxDialog>());
            for (int i = 0; i < 9; i++)
            {
                EngineLoop.Pause(true);
                EngineLoop.Pause(false);
            }
            Assert.Null(Object.FindObjectOfType<GameRateBoxDialog>());
            EngineLoop.Pause(true);
            var dialog = Object.FindObjectOfType<GameRateBoxDialog>();
            Assert.NotNull(dialog);
            EngineLoop.Frame(0.1f);
            PointerInput.Click(dialog.transform.Find("Yes").gameObject);
            EngineLoop.Run(1f, 0.1f);
            Assert.Null(Object.FindObjectOfType<GameRateBoxDialog>());
            Assert.Equal("market://details?id=com.syderix.SolitairePackFree", Application.openedURLs.Last());
            EngineLoop.Pause(false);
            EngineLoop.Pause(true);
            Assert.Null(Object.FindObjectOfType<GameRateBoxDialog>());
        }
    }
}
