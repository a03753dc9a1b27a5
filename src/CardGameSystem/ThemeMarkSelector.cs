/*
 * Loads one deck-mark bundle per mark theme, keyed "mt" plus the index, and raises Loaded once
 * every load has completed. Instance is assigned in Start, so it stays null for anything that runs
 * earlier. Get yields a theme's "Mark" sprite only after all loads finish, and null before. Panels
 * hide their mark until Loaded fires. OnDestroy removes every bundle it created.
 */
using CyveTix.Game.Asset;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CardGameSystem
{

    public class ThemeMarkSelector : MonoBehaviour
    {
        public delegate void MarksLoaded();
        public event MarksLoaded Loaded;

        public static ThemeMarkSelector Instance { get; private set; }

        /// <summary>
        /// Number of completed loads; IsDone compares it with MarkThemeCount.
        /// </summary>
        private int count;

        public bool IsDone { get { return ThemeSettings.Settings.MarkThemeCount == count; } }


        private void Start()
        {
            Instance = this;

            for (int i = 0; i < ThemeSettings.Settings.MarkThemeCount; i++)
            {
                AssetBundleManager.Instance.CreateBundle("mt" + i, "deckmark", "theme" + i);
                AssetBundleManager.Instance.LoadObjects("mt" + i, typeof(Sprite), true).Then(() =>
                {
                    // Loads may finish in any order; Loaded fires once, on whichever completion
                    // brings the count to MarkThemeCount.
                    count++;
                    if (count == ThemeSettings.Settings.MarkThemeCount)
                    {
                        Loaded?.Invoke();
                    }
                });
            }
        }


        public Sprite Get(int index)
        {
            // Every mark bundle must have loaded before any single mark is returned.
            return IsDone ? AssetBundleManager.Instance.Get<Sprite>("mt" + index, "Mark") : null;
        }

        private void OnDestroy()
        {
            for (int i = 0; i < ThemeSettings.Settings.MarkThemeCount; i++)
            {
                AssetBundleManager.Instance.RemoveBundle("mt" + i);
            }
        }
    }
}
