// Stand-in for Unity's Debug: writes each message to the console and raises
// Application.logMessageReceived, from any thread.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(LogType type, string message, string stackTrace)
        {
            lock (gate)
            {
                Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
                if (type == LogType.Exception) Console.WriteLine(stackTrace);
                Application.RaiseLog(message, stackTrace, type);
            }
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), ""); }

        /// <summary>
        /// The context object is dropped here; Unity uses it to highlight that object when the
        /// message is selected in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }
    }
}
