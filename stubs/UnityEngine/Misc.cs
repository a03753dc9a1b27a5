// Stand-in for Unity's SystemInfo, QualitySettings, GUI (immediate-mode drawing state), Gizmos, AndroidJavaObject
// and AndroidJavaClass, and RemoteSettings (engine part). Nothing is drawn; settings are kept; there is no Java
// VM here (creating a Java object throws, as off Android); remote settings hold no keys, as no server answers.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // Shader model 5.0, as a current device reports it.
        public static int graphicsShaderLevel
        {
            get { return 50; }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        static int qualityLevel;

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }

        public static int GetQualityLevel()
        {
            return qualityLevel;
        }

        internal static void Reset()
        {
            vSyncCount = 1;
            antiAliasing = 0;
            pixelLightCount = 4;
            qualityLevel = 0;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject " + className + ": Java is only available on Android");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new Exception("Java is only available on Android");
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new Exception("Java is only available on Android");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        // Raised when new settings arrive from the server, which never happens here.
        public static event UpdatedEventHandler Updated;

        public static bool HasKey(string key)
        {
            return false;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return defaultValue;
        }

        internal static void Reset()
        {
            Updated = null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        // Accepted and dropped: there is no analytics service here.
        public static AnalyticsResult CustomEvent(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }
}
