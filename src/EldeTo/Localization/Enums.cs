/*
 * Defines a localization service contract with language switching and two translation calls,
 * common UI translation keys, and the kinds of objects that can be localized.
 */
using System;
using System.Collections.Generic;
using EldeTo;

namespace EldeTo.Localization
{
    public interface ILocalizationService : IBaseService
    {
        /// <summary>
        /// Returns a bool outcome directly rather than reporting through callbacks like the other
        /// services.
        /// </summary>
        bool SetLanguage(string language);
        /// <summary>
        /// There are two lookups: TranslateKey takes a key and Translate takes text; both return a
        /// string.
        /// </summary>
        string TranslateKey(string key);
        string Translate(string text);
    }

    /// <summary>
    /// List of common translations to use from scripts
    /// </summary>
    public static class LocalizationKeys
    {
        /// <summary>
        /// Each constant's value equals its name, e.g. Play_game is "Play_game", so keys match the
        /// field names.
        /// </summary>
        public const string OK = "OK";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Cancel = "Cancel";

        // Menu
        public const string Pause = "Pause";
        public const string Play_game = "Play_game";
        public const string Play_music = "Play_music";
        public const string Stop = "Stop";
        public const string Restore = "Restore";
        public const string Resume = "Resume";
        public const string Error = "Error";
        public const string Return = "Return";

        public const string Rate = "Rate";

        // Directions
        public const string Up = "Up";
        public const string Down = "Down";
        public const string Left = "Left";
        public const string Right = "Right";
    }

    /// <summary>
    /// Type of objects to translate
    /// </summary>
    public enum ObjectType
    {
        String,
        AudioClip,
        GameObject,
        Sprite,
        Texture,
        TextAsset,
    }
}
