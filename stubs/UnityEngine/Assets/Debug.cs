// Stand-in for UnityEngine.Debug: logs go to standard output (Log) or standard error (warnings, errors, exceptions); errors and exceptions count in Engine.ErrorCount.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);

        /// <summary>
        /// Empty here; Unity draws such lines only in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(LogType type, object message, Object context)
        {
            string text = message is Exception ex ? ex.GetType().Name + ": " + ex.Message : message?.ToString() ?? "Null";
            string stack = message is Exception ex2 ? ex2.StackTrace ?? "" : "";
            string line = context is null ? text : text + " [" + context.name + "]";
            switch (type)
            {
                case LogType.Log: Console.Out.WriteLine(line); break;
                case LogType.Warning: Console.Error.WriteLine("Warning: " + line); break;
                case LogType.Exception: Console.Error.WriteLine("Exception: " + line + (stack.Length > 0 ? Environment.NewLine + stack : "")); break;
                default: Console.Error.WriteLine("Error: " + line + (stack.Length > 0 ? Environment.NewLine + stack : "")); break;
            }
            if (type == LogType.Error || type == LogType.Exception) Engine.ErrorLogged(line);
        }
    }
}
