using System;
using System.Collections;
using System.IO;
using System.Reflection;
using CardGameSystem.Theme;
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using EldeTo;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty engine and an empty persistent data folder of its own.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath;

        protected EngineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            EngineLoop.Reset();
            PlayFab.PlayFabStandIn.Reset();
            UnityEngine.Purchasing.StandardPurchasingModule.TestPaysNextPurchase = false;
            ResetGameStatics();
        }

        // Statics of the game's own classes that every app start begins without, where a test's leftovers
        // would otherwise change the next test:
        // - UIModalDialog.Counter counts the open dialogs; one left open when Reset destroys it stays counted,
        //   and the next test would see a dialog open (the rate box would never show).
        // - BaseService<T> (purchase, cloud, social... services) keeps the chosen service as an interface
        //   reference, which C# (as in Unity) does not compare as null once its object is destroyed: the last
        //   test's store would still answer (an item bought there stays owned).
        // - ThemeManager and AssetBundleManager are plain objects made on first use; each start makes them again
        //   from its own saved themes (else the last test's themes and loaded sprites stay).
        // - Inventory and UserProfile keep the loaded players; a start has none connected (else the next Connect
        //   saves the last test's player into this test's folder).
        static void ResetGameStatics()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            typeof(UIModalDialog).GetField("Counter", statics).SetValue(null, 0);
            typeof(ThemeManager).GetField("instance", statics).SetValue(null, null);
            typeof(AssetBundleManager).GetField("instance", statics).SetValue(null, null);
            AssetBundleManager.TaskWaitTime = 0f;
            typeof(Inventory).GetProperty("Current").SetValue(null, null);
            Inventory.inventories.Clear();
            ((IDictionary)typeof(UserProfile).GetField("profiles", statics).GetValue(null)).Clear();
            foreach (Type type in typeof(IBaseService).Assembly.GetTypes())
                if (type.IsInterface && type != typeof(IBaseService) && typeof(IBaseService).IsAssignableFrom(type))
                    foreach (FieldInfo field in typeof(BaseService<>).MakeGenericType(type).GetFields(statics))
                        field.SetValue(null, null);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
