// Stand-in for Unity's UnityEngine.Debug: messages go to the console (errors to standard error).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        /// <summary>
        /// Writes to standard output exactly as Log does, whereas Unity marks it as a warning.
        /// </summary>
        public static void LogWarning(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
