/*
 * A lazily created singleton that ties theme choices to asset bundles and sprites. The first
 * access binds five bundle slots to a variant, "theme" plus an index, derived from settings stored
 * in PlayerPrefs. It then loads the slots asynchronously with RSG promises. Once the card slots
 * load, it fills a per-suit front-sprite cache and raises ThemeChanged. Setting properties store
 * values with fixed offsets, clamp on read against ThemeSettings counts, and raise their own
 * events. Scale helpers fit card sprites into a layout cell, and deck-mark choices are kept as one
 * digit per theme in a PlayerPrefs string.
 */
using UnityEngine;
using System.Collections.Generic;
using CyveTix.Game.Asset;
using static RSG.Promise;
using RSG;

namespace CardGameSystem.Theme
{
    public class ThemeManager
    {
        public const string bundle_backs = "cardbacks";
        public const string bundle_front = "cardfront";
        public const string bundle_theme = "background";
        public const string bundle_marks = "deckmark";

        /// <summary>
        /// Also used as a rank threshold: ranks 2 to 10 use the small front sprites; aces and ranks
        /// above 10 use the big ones.
        /// </summary>
        public const int DeckMarkCount = 10;

        public string[] cardFThemeItemIds;
        public string[] cardBThemeItemIds;
        public string[] gameThemeItemIds;

        #region Events

        // Event for Main thing. So UI can respond
        public static event ThemeChanged ThemeChanged;

        // For Background to respond to this event
        public static event ThemeChanged BackThemeChanged;

        // For Cards to respond to this event
        public static event ThemeChanged FrontThemeChanged;

        #endregion

        #region Singleton

        static private ThemeManager instance = null;

        /// <summary>
        /// The first access creates the instance and calls CreateBundles. Nothing in this class
        /// clears the field, so binding and loading at creation happen once.
        /// </summary>
        static public ThemeManager Instance
        {
            get
            {
                // Not exist? Create one!
                if (instance == null)
                {
                    instance = new ThemeManager();
                    instance.CreateBundles();
                }

                return instance;
            }
        }

        #endregion
        #region Is Ready

        public bool ThemesAreReady
        {
            get
            {
                var assetMgr = CyveTix.Game.Asset.AssetBundleManager.Instance;
                // Ready only when AssetBundleManager.Count is above zero for all five slot names.
                return assetMgr.Count("gtheme") > 0 &&
                    assetMgr.Count("btheme") > 0 &&
                    assetMgr.Count("ftheme_b") > 0 &&
                    assetMgr.Count("ftheme_s") > 0 &&
                    assetMgr.Count("dmtheme") > 0;
            }
        }

        #endregion

        #region Assets

        /// <summary>
        /// One list per suit, indexed by rank minus 1 once BuildCardFrontCache fills it with ranks
        /// 1 to 13.
        /// </summary>
        Dictionary<Suit, List<Sprite>> frontCache = new Dictionary<Suit, List<Sprite>>()
        {
            {Suit.Heart , new List<Sprite>() },
            {Suit.Diamond , new List<Sprite>() },
            {Suit.Spade , new List<Sprite>() },
            {Suit.Club , new List<Sprite>() }
        };
        /// <summary>
        /// -1 never equals the clamped CardThemeFront (0 or more), so the first BuildCardFrontCache
        /// always fills the cache.
        /// </summary>
        int FrontCacheTheme = -1;



        void CreateBundles()
        {
            AssetBundleManager.TaskWaitTime = 0.1f;

            AssetBundleManager.Instance.ReplaceBundle("gtheme", bundle_theme, "theme" + ThemeIndex);
            // The back setting packs the bundle variant and design together. The variant is
            // CardBackTheme / 4, and GetCardBackTheme picks the design with % 4. Example: 6 binds
            // theme1 and shows Card_2.
            AssetBundleManager.Instance.ReplaceBundle("btheme", bundle_backs, "theme" + (CardBackTheme / 4));
            // Example: CardThemeFront 2 binds ftheme_b to theme2 and ftheme_s to theme1;
            // CardThemeFront 0 binds both to theme0.
            AssetBundleManager.Instance.ReplaceBundle("ftheme_b", "cardfront_b", "theme" + CardThemeFront);
            AssetBundleManager.Instance.ReplaceBundle("ftheme_s", "cardfront_s", "theme" + (CardThemeFront == 2 ? 1 : 0));
            // The deck-mark variant is the digit stored for the current game theme.
            AssetBundleManager.Instance.ReplaceBundle("dmtheme", bundle_marks, "theme" + GetThemeSelectedDeckMark(ThemeIndex));

            LoadGameThemes();
            LoadCardThemes();
        }
        void LoadGameThemes()
        {
            // Promise.All waits for both game-theme loads; completion only logs, and no event is
            // raised from here.
            All(AssetBundleManager.Instance.LoadObjects("gtheme", typeof(Sprite), true),
                 AssetBundleManager.Instance.LoadObjects("dmtheme", typeof(Sprite), true)).Then(() =>
                 {
                     Debug.Log("ThemeManager.LoadGameThemes() - done!");
                 });

        }

        void LoadCardThemes()
        {
            // The front-sprite cache is built only after all three card bundles have loaded,
            // because it reads sprites from both front slots.
            All(AssetBundleManager.Instance.LoadObjects("btheme", typeof(Sprite), true),
                  AssetBundleManager.Instance.LoadObjects("ftheme_s", typeof(Sprite), true),
                  AssetBundleManager.Instance.LoadObjects("ftheme_b", typeof(Sprite), true)).Then(() =>
                  {
                      Debug.Log("ThemeManager.LoadCardThemes() - done!");
                      BuildCardFrontCache();
                  });
        }
        #endregion

        /// <summary>
        /// Returns the empty string when the array is null or themeId is out of range.
        /// </summary>
        public string GetCardFThemeItemId(int themeId)
        {
            if (cardFThemeItemIds != null && themeId >= 0 && themeId < cardFThemeItemIds.Length)
            {
                return cardFThemeItemIds[themeId];
            }

            return string.Empty;
        }
        public string GetCardBThemeItemId(int themeId)
        {
            if (cardBThemeItemIds != null && themeId >= 0 && themeId < cardBThemeItemIds.Length)
            {
                return cardBThemeItemIds[themeId];
            }

            return string.Empty;
        }
        public string GetGameThemeId(int themeId)
        {
            if (gameThemeItemIds != null && themeId >= 0 && themeId < gameThemeItemIds.Length)
            {
                return gameThemeItemIds[themeId];
            }

            return string.Empty;
        }




        #region Scale

        public Vector3 CardFrontScale = Vector3.one;
        public Vector3 CardBackScale = Vector3.one;

        void CalculateCardBackScale(Vector2 cellSize)
        {
            // Divides cell size by the back sprite's bounds and takes the smaller ratio, keeping
            // the card's aspect. Example: cell (2,3) and sprite (1,1.7) give (2,1.76), so the
            // scale is 1.76.
            var cardSize = (Vector2)GetCardBackTheme().bounds.size;
            Vector2 scale = new Vector2(cellSize.x / cardSize.x, cellSize.y / cardSize.y);
            float min = Mathf.Min(scale.x, scale.y);
            CardBackScale = new Vector3(min, min, min);
        }

        void CalculateCardFrontScale(Vector2 cellSize)
        {
            // Measured from the cached ace of hearts. Before the cache is built this is null, and
            // CardFrontScale keeps its previous value.
            var tempSprite = GetCardFrontTheme(Suit.Heart, 1);
            if (tempSprite != null)
            {
                var cardSize = (Vector2)tempSprite.bounds.size;

                Vector2 scale = new Vector2(cellSize.x / cardSize.x, cellSize.y / cardSize.y);
                float min = Mathf.Min(scale.x, scale.y);
                CardFrontScale = new Vector3(min, min, min);
            }
        }

        public Vector2 CardSize
        {
            get
            {
                return (Vector2)GetCardBackTheme().bounds.size;
            }
        }

        public Vector2 CardBounds
        {
            get
            {
                // A fixed base of 132 by 170 scaled by CardFrontScale, not the front sprite's own
                // bounds.
                return new Vector2(132 * CardFrontScale.x, 170 * CardFrontScale.y);
            }
        }

        public void CalculateCardScale(Vector2 cellSize)
        {
            CalculateCardBackScale(cellSize);
            CalculateCardFrontScale(cellSize);
        }

        #endregion
        #region Theme Settings

        public int ThemeIndex
        {
            get
            {
                // Stored raw and clamped on each read to 0..GameThemeCount-1; the default of 1
                // reads as 0 when only one game theme exists. The setter writes the value
                // unclamped and raises ThemeChanged.
                return Mathf.Clamp(PlayerPrefs.GetInt("ThemeIndex", 1), 0, ThemeSettings.Settings.GameThemeCount - 1);
            }
            set
            {
                PlayerPrefs.SetInt("ThemeIndex", value);
                if (ThemeChanged != null)
                {
                    ThemeChanged();
                }
            }
        }


        public int CardBackTheme
        {
            get
            {
                // Stored with an offset of 4, so the default 4 reads as 0. Example: a stored 9
                // reads as 5, clamped to BackThemeCount-1. The setter adds the 4 back.
                return Mathf.Clamp(PlayerPrefs.GetInt("CardBackTheme", 4) - 4, 0, ThemeSettings.Settings.BackThemeCount - 1);
            }
            set
            {
                PlayerPrefs.SetInt("CardBackTheme", value + 4);
                if (BackThemeChanged != null)
                {
                    BackThemeChanged();
                }
            }
        }
        public int CardThemeFront
        {
            get
            {
                // Stored with an offset of 1, so the default 1 reads as 0. The setter adds the
                // offset back and raises FrontThemeChanged.
                return Mathf.Clamp(PlayerPrefs.GetInt("CardFrontTheme", 1) - 1, 0, ThemeSettings.Settings.FrontThemeCount - 1);
            }
            set
            {
                PlayerPrefs.SetInt("CardFrontTheme", value + 1);
                if (FrontThemeChanged != null)
                {
                    FrontThemeChanged();
                }
            }
        }
        #endregion

        #region Cards
        public Sprite GetCardBackTheme()
        {
            var themeIndex = CardBackTheme / 4;
            // The design picks one of Card_0 to Card_3 inside whichever back bundle is bound to
            // btheme.
            var designIndex = CardBackTheme % 4;

            return AssetBundleManager.Instance.Get<Sprite>("btheme", "Card_" + designIndex);
        }

        void BuildCardFrontCache()
        {
            // Rebuilds only when the front theme differs from the cached one. When it matches,
            // nothing is reloaded and ThemeChanged is not raised.
            if (FrontCacheTheme != CardThemeFront)
            {
                // AssetBundleManager.ClearCache runs before the new sprites are read into the
                // lists.
                ReleaseAssets();

                FrontCacheTheme = CardThemeFront;
                frontCache[Suit.Heart].Clear();
                frontCache[Suit.Diamond].Clear();
                frontCache[Suit.Spade].Clear();
                frontCache[Suit.Club].Clear();
                for (int i = 1; i <= 13; i++)
                {
                    frontCache[Suit.Heart].Add(GetCardFrontThemeForCache(Suit.Heart, i));
                    frontCache[Suit.Diamond].Add(GetCardFrontThemeForCache(Suit.Diamond, i));
                    frontCache[Suit.Spade].Add(GetCardFrontThemeForCache(Suit.Spade, i));
                    frontCache[Suit.Club].Add(GetCardFrontThemeForCache(Suit.Club, i));
                }

                // Raised after all four lists are refilled, so listeners that read
                // GetCardFrontTheme see the new theme.
                if (ThemeChanged != null)
                {
                    ThemeChanged();
                }
            }
        }

        /// <summary>
        /// Rebinds the back and both front slots to the current settings and reloads them. The
        /// front cache and its ThemeChanged follow the load only if the front theme changed.
        /// </summary>
        public void RebuildCardThemes()
        {
            AssetBundleManager.Instance.ReplaceBundle("btheme", bundle_backs, "theme" + (CardBackTheme / 4));
            AssetBundleManager.Instance.ReplaceBundle("ftheme_b", "cardfront_b", "theme" + CardThemeFront);
            // As in CreateBundles, only front theme 2 uses the small-card set theme1.
            AssetBundleManager.Instance.ReplaceBundle("ftheme_s", "cardfront_s", "theme" + (CardThemeFront == 2 ? 1 : 0));

            LoadCardThemes();
        }

        public void ReleaseAssets()
        {
            AssetBundleManager.Instance.ClearCache();
        }

        /// <summary>
        /// Returns null for ranks outside 1 to the cached count, which includes every rank before
        /// the cache is built.
        /// </summary>
        public Sprite GetCardFrontTheme(Suit suit, int rank)
        {
            int index = rank - 1;
            if (index >= 0 && index < frontCache[suit].Count)
            {
                return frontCache[suit][index];
            }

            return null;
        }
        Sprite GetCardFrontThemeForCache(Suit suit, int rank)
        {
            // aces and cards over deck mark count are large graphics
            if (rank == 1 || rank > DeckMarkCount)
            {
                // Sprite names are the suit's enum name, an underscore and the rank. Example:
                // Heart 12 reads "Heart_12" from ftheme_b, and Spade 7 reads "Spade_7" from
                // ftheme_s.
                return AssetBundleManager.Instance.Get<Sprite>("ftheme_b", suit.ToString() + "_" + rank);
            }
            else
            {
                return AssetBundleManager.Instance.Get<Sprite>("ftheme_s", suit.ToString() + "_" + rank);
            }
        }

        #endregion


        #region Economy

        /// <summary>
        /// Sprites come from whichever bundle is bound to ftheme_b at call time: hearts of ranks
        /// 11, 12, 13 and 1, in that order.
        /// </summary>
        public Sprite[] GetEconomyFrontTheme(int themeId)
        {
            List<Sprite> sprites = new List<Sprite>();

            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("ftheme_b", "Heart_11"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("ftheme_b", "Heart_12"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("ftheme_b", "Heart_13"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("ftheme_b", "Heart_1"));

            return sprites.ToArray();
        }

        /// <summary>
        /// Returns the four back designs of the bundle currently bound to btheme, in design order 0
        /// to 3.
        /// </summary>
        public Sprite[] GetEconomyBackTheme(int themeId)
        {
            List<Sprite> sprites = new List<Sprite>();

            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("btheme", "Card_0"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("btheme", "Card_1"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("btheme", "Card_2"));
            sprites.Add(AssetBundleManager.Instance.Get<Sprite>("btheme", "Card_3"));

            return sprites.ToArray();
        }
        #endregion

        #region Game Theme
        public Sprite GetGameTheme(string itemName)
        {
            return AssetBundleManager.Instance.Get<Sprite>("gtheme", itemName);
        }
        #endregion

        #region Deck Mark

        public Sprite GetDeckMark(int mark)
        {
            // Always reads "Mark". Which mark appears depends on the dmtheme variant chosen when
            // the slot was bound.
            return AssetBundleManager.Instance.Get<Sprite>("dmtheme", "Mark");
        }
        public Sprite GetThemeDeckMark()
        {
            return GetDeckMark(GetThemeSelectedDeckMark(ThemeIndex));
        }
        public int GetThemeSelectedDeckMark(int theme)
        {
            // One character per game theme; subtracting 48, the code of '0', turns a digit into
            // its number. Example: '5' returns 5. An index at or past the string length throws
            // IndexOutOfRangeException.
            string dm = PlayerPrefs.GetString("ThemeDeckMark2", "01230567890000000000");
            char[] temp = dm.ToCharArray();

            int data = (int)temp[theme] - 48;
            return data;
        }
        public void SetThemeSelectedDeckMark(int index, int value)
        {
            string dm = PlayerPrefs.GetString("ThemeDeckMark2", "01230567890000000000");
            char[] temp = dm.ToCharArray();

            // put data into char
            temp[index] = (char)(48 + value);
            dm = new string(temp);

            PlayerPrefs.SetString("ThemeDeckMark2", dm);
        }
        #endregion
    }
}
