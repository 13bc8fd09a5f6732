// Stands in for the Unity engine (UnityEngine): Debug (each message one line on the console).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write(ToText(message));
        }

        /// <summary>
        /// The context object is ignored here, while Unity uses it to highlight that object in the
        /// Editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(ToText(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + ToText(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + ToText(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        /// <summary>One line with the exception's type and message, then its stack trace.</summary>
        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            Write("Exception: " + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(string line)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
