/*
 * Forwards messages to UnityEngine.Debug at info, warning and error level under the Quaterex
 * namespace, with WriteLine as a second name for Log.
 */
namespace Quaterex
{
    /// <summary>
    /// The project's logger: formats its arguments and writes through the engine's log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(string format, params object[] args)
        {
            // With no arguments the text is logged as is, so braces in it are not parsed and
            // cannot make string.Format throw a FormatException.
            UnityEngine.Debug.LogError(args.Length == 0 ? format : string.Format(format, args));
        }

        public static void WriteLine(object message)
        {
            Log(message);
        }

        public static void SystemLogException(params object[] args)
        {
            // Every argument goes into a single error entry, one per line.
            UnityEngine.Debug.LogError(string.Join("\n", args));
        }
    }
}
