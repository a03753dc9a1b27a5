using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// All Solitaire Games data
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(menuName = "Card Game Engine/Create Solitaire Games", fileName = "Solitaire Games")]
    public class SolitaireGames : ScriptableObject
    {
        /// <summary>
        /// Get from resources
        /// </summary>
        public static SolitaireGames Games
        {
            get
            {
                // The asset is loaded on every access and must be named "Solitaire Games" inside a
                // Resources folder. The result is null when it is missing.
                return Resources.Load<SolitaireGames> ("Solitaire Games");
            }
        }

        /// <summary>
        /// Store Id
        /// </summary>
        [Serializable]
        public enum Store
        {
            AppleStore,
            GooglePlay,
            Amazon
        }

        /// <summary>
        /// Store information
        /// </summary>
        [Serializable]
        public class StoreInfo
        {
            /// <summary>
            /// Store type
            /// </summary>
            public Store store;
            /// <summary>
            /// Store ID
            /// </summary>
            public string id;
            /// <summary>
            /// If false, no included in game
            /// </summary>
            public bool included = true;
        }
        /// <summary>
        /// Information to sell 
        /// </summary>
        [Serializable]
        public class GameInfo
        {
            /// <summary>
            /// Title
            /// </summary>
            public string title;
            /// <summary>
            /// Store datas
            /// </summary>
            [SerializeField]
            public StoreInfo[] storeData;
            /// <summary>
            /// If false, no included in game
            /// </summary>
            public bool included = true;

            /// <summary>
            /// Get store id
            /// </summary>
            /// <param name="store">Store Type</param>
            /// <returns>Store id</returns>
            public string GetStoreId(Store store)
            {
                // The first included entry for the store wins. A null storeData throws.
                for( int i = 0; i < storeData.Length; i++)
                {
                    if (storeData[i].store == store && storeData[i].included)
                    {
                        return storeData[i].id;
                    }
                }
                // An empty result means the game is not sold in that store.
                return string.Empty;
            }
        }
        /// <summary>
        /// Games
        /// </summary>
        [SerializeField]
        public GameInfo[] games;

        /// <summary>
        /// Get game name lists for store
        /// </summary>
        /// <returns>Titles of included games available in the store</returns>
        public string[] GetNames(Store store)
        {
            List<string> names = new List<string>();
            foreach (GameInfo inf in games)
            {
                if (inf.included)
                {
                    string id = inf.GetStoreId(store);
                    // A game is listed only if it is included and has a non-empty id for the
                    // store.
                    if (!string.IsNullOrEmpty(id))
                    {
                        names.Add(inf.title);
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Get game info by index
        /// </summary>
        /// <param name="index">Game index</param>
        /// <returns>Game info or NULL if index is past the end</returns>
        public GameInfo this[int index]
        {
            get
            {
                // Only indexes past the end return null. A negative index throws.
                return (index < games.Length ? games[index] : null);
            }
        }
    }
}
