/*
 * Static wrapper that forwards messages at each BepInEx log level to one ManualLogSource, which
 * Init has to set before any other method is called, since each forwards straight to it.
 */
using BepInEx.Logging;

namespace The
{
    internal static class Log
    {
        /// <summary>
        /// The plugin's log source, set by Init.
        /// </summary>
        internal static ManualLogSource _logSource;

        /// <summary>
        /// Main.Awake calls this first, passing the plugin's Logger.
        /// </summary>
        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        internal static void LogDebug(object data) => _logSource.LogDebug(data);

        internal static void LogError(object data) => _logSource.LogError(data);

        internal static void LogFatal(object data) => _logSource.LogFatal(data);

        internal static void LogInfo(object data) => _logSource.LogInfo(data);

        internal static void LogMessage(object data) => _logSource.LogMessage(data);

        internal static void LogWarning(object data) => _logSource.LogWarning(data);
    }
}
