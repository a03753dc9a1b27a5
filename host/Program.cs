// The start: does Unity's part for the launch scene. It creates the scene's objects, runs frames through
// EngineLoop, prints each scene that is loaded and stops once the launch screen has handed over.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    public static class Program
    {
        const float FrameTime = 1f / 60f;
        const float MaxSeconds = 30f;

        public static int Main()
        {
            string handedOverTo = null;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Console.WriteLine("Scene loaded: " + scene.name);
                handedOverTo = scene.name;
            };

            CreateLaunchScene();

            for (float time = 0f; handedOverTo == null && time < MaxSeconds; time += FrameTime)
            {
                EngineLoop.Frame(FrameTime);
            }

            if (handedOverTo == null)
            {
                Console.WriteLine("The launch screen did not hand over within " + MaxSeconds + " seconds.");
                return 1;
            }
            return 0;
        }

        // The objects of the launch scene: those that stay for the whole run, and the launch screen.
        public static void CreateLaunchScene()
        {
            new GameObject("GameSettings", typeof(GameSettings));
            new GameObject("GameCamera", typeof(GameCamera));
            // The networks and the listener come before the Mediator, whose Awake looks for them.
            new GameObject("AdMediator", typeof(AdMediator.HouseAdMediator), typeof(AdMediator.GoogleAdMediator),
                typeof(GameAdListener), typeof(AdMediator.Mediator));
            CreateServices();
            new GameObject("GameRateBox", typeof(GameRateLibrary.GameRateBox));
            new GameObject("EconomySetup", typeof(EconomySetup));
            EldeTo.Cloud.CloudKeyStoreListener.Create();

            // The launch screen: it fades in and hands over once the themes are ready.
            var screen = new GameObject("LaunchScreen", typeof(RectTransform), typeof(CanvasGroup));
            screen.AddComponent<launchMenu>().mainScene = "mainScene2";
        }

        // The services object: the services come before the ServiceManager, whose Awake initialises them.
        public static GameObject CreateServices()
        {
            return new GameObject("ServiceManager", typeof(EldeTo.Services.LocalUserService), typeof(EldeTo.Services.PlayFabService),
                typeof(EldeTo.Services.UnityIAPService), typeof(EldeTo.Services.LocalGamerService),
                typeof(EldeTo.Services.SocialGameService), typeof(EldeTo.News.GameNews), typeof(EldeTo.ServiceManager),
                typeof(EldeTo.LoginController2));
        }
    }
}
