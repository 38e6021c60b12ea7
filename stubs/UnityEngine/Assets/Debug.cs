// Stand-in for UnityEngine.Debug: logs go to standard output (Log) or standard error (warnings, errors, exceptions) raise Application.logMessageReceived; errors and exceptions count in Engine.ErrorCount.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        [ThreadStatic] static bool inHandler;

        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message, context); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }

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
            if (inHandler) return;
            inHandler = true;
            try { Application.RaiseLogMessage(text, stack, type); }
            catch (Exception e) { Console.Error.WriteLine("Error in a log handler: " + e); }
            finally { inHandler = false; }
        }
    }
}
