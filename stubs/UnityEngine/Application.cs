// Stand-in for Unity's Application (engine core): the persistent data folder ($GAME_DATA_PATH, else a folder
// under the user's home), the platform this runs on, and OpenURL, which records the address and prints it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        XboxOne = 27,
        tvOS = 31
    }

    public static class Application
    {
        // Every address that OpenURL was asked to open, oldest first.
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>
        /// Platform, isEditor and isPlaying give fixed values here whatever the host, while Unity
        /// reports the player that is actually running.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string identifier
        {
            get { return "com.example.game"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath
        {
            // Unity's dataPath is the player's data folder, while here it is the directory the
            // program's assemblies are loaded from.
            get { return AppContext.BaseDirectory; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            isQuitting = true;
            EngineLoop.Quit();
        }

        internal static void Reset()
        {
            openedURLs.Clear();
            isQuitting = false;
            targetFrameRate = -1;
        }
    }
}
