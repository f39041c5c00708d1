/*
 * Static wrapper around UnityEngine.Debug that adds a bold blue "[PlayerCore]" rich-text tag in
 * front of every message. Log, LogWarning and LogError follow one pattern: a null or empty format
 * is dropped silently, a call without arguments is logged exactly as given, and otherwise the
 * message is formatted. Before the first scene loads on Windows, it also logs the file version of
 * the executing assembly.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RalvoRo.PlayerCore.Player
{
    static class PlayerLogger
    {
        /// <summary>
        /// Unity's console reads the b and color tags as rich text, so the tag shows bold and blue.
        /// </summary>
        private const string LogTag = "<b><color=#0000ff>[PlayerCore]</color></b> ";

        public static void Log(string fmt, params object[] args)
        {
            if (string.IsNullOrEmpty(fmt))
                return;

            // With no arguments the text is not formatted, so literal braces such as "{x}" print
            // as-is. Passing any argument sends the text through format parsing, where such braces
            // would throw a FormatException.
            if (args == null || args.Length < 1)
            {
                Debug.Log(LogTag + fmt);
            }
            else
            {
                Debug.LogFormat(LogTag + fmt, args);
            }
        }

        public static void LogWarning(string fmt, params object[] args)
        {
            if (string.IsNullOrEmpty(fmt))
                return;

            if (args == null || args.Length < 1)
            {
                Debug.LogWarning(LogTag + fmt);
            }
            else
            {
                Debug.LogWarningFormat(LogTag + fmt, args);
            }
        }

        public static void LogError(string fmt, params object[] args)
        {
            if (string.IsNullOrEmpty(fmt))
                return;

            if (args == null || args.Length < 1)
            {
                Debug.LogError(LogTag + fmt);
            }
            else
            {
                Debug.LogErrorFormat(LogTag + fmt, args);
            }
        }

        #region game start end

        /// <summary>
        /// BeforeSceneLoad makes Unity call this at runtime startup, before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void LogVersion()
        {
            // Only the Windows editor and the Windows player log the version; on any other
            // platform nothing is logged.
            if (Application.platform == RuntimePlatform.WindowsEditor||Application.platform==RuntimePlatform.WindowsPlayer)
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var v = FileVersionInfo.GetVersionInfo(assembly.Location);
                // The version is passed as an argument, so Log takes its formatted branch.
                Log("<b><color=#0000ff>version: {0}</color></b>",v.FileVersion);
            }
        }
        
        #endregion
    }
}
