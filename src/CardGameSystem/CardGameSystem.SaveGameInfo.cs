/*
 * Describes one save file for listing: its path, derived name, time stamp, slot and game id.
 */
using System;
using System.IO;
using UnityEngine;

namespace CardGameSystem {
    public class SaveGameInfo {
        /// <summary>
        /// Derived from FilePath on every read, dropping folders and extension.
        /// </summary>
        public string FileName {
            get {
                return Path.GetFileNameWithoutExtension(this.FilePath);
            }
        }

        public string FilePath;

        public DateTime DateTime;

        public int Slot;

        public string GameId;
    }
}
