// Stand-in for the Unity engine (not the real thing): input, time, application, logging and layers, set by the host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        /// <summary>
        /// Unity defines Ended as 3, which this stub leaves out, so the enum jumps from Stationary
        /// to Canceled.
        /// </summary>
        Canceled = 4,
    }

    public struct Touch
    {
        public Touch(Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
        }

        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    /// <summary>
    /// Input state is set by the host (SetAxis, SetMouseButton, SetTouches, touchSupported);
    /// the Down/Up edges of the mouse buttons are computed at the start of each frame.
    /// </summary>
    public static class Input
    {
        private const int ButtonCount = 7;

        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly bool[] buttonState = new bool[ButtonCount];
        private static readonly bool[] buttonLastFrame = new bool[ButtonCount];
        private static readonly bool[] buttonDown = new bool[ButtonCount];
        private static readonly bool[] buttonUp = new bool[ButtonCount];
        private static Touch[] touches = new Touch[0];

        /// <summary>
        /// Has no setter and is never assigned, so it is always the zero vector here, whereas Unity
        /// reports the pointer's position in screen pixels.
        /// </summary>
        public static Vector3 mousePosition { get; }

        public static bool touchSupported { get; set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set reads as 0 here, whereas Unity throws ArgumentException
            // for an axis that is not set up in its input settings.
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static bool GetMouseButton(int button)
        {
            return buttonState[CheckButton(button)];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonDown[CheckButton(button)];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonUp[CheckButton(button)];
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            buttonState[CheckButton(button)] = pressed;
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touches[index];
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        internal static void BeginFrame()
        {
            for (var i = 0; i < ButtonCount; i++)
            {
                buttonDown[i] = buttonState[i] && !buttonLastFrame[i];
                buttonUp[i] = !buttonState[i] && buttonLastFrame[i];
                buttonLastFrame[i] = buttonState[i];
            }
        }

        private static int CheckButton(int button)
        {
            if (button < 0 || button >= ButtonCount)
            {
                throw new ArgumentException("Invalid mouse button index.");
            }
            return button;
        }
    }

    public static class Time
    {
        private static readonly double startupOffset = (DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds;
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Seconds per frame, set by the host (1/60 by default).
        /// </summary>
        public static float deltaTime { get; set; } = 1f / 60f;

        public static float realtimeSinceStartup
        {
            get { return (float)(startupOffset + clock.Elapsed.TotalSeconds); }
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    /// <summary>
    /// A Linux player whose data sit beside the program; the streaming assets path is set by the host.
    /// </summary>
    public static class Application
    {
        private static readonly string baseDirectory = AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/');

        public static RuntimePlatform platform { get; } = RuntimePlatform.LinuxPlayer;

        public static string dataPath { get; } = baseDirectory;

        public static string streamingAssetsPath { get; set; } = baseDirectory + "/StreamingAssets";

        public static string persistentDataPath { get; } = baseDirectory + "/PersistentData";
    }

    /// <summary>
    /// Writes to the console: logs and warnings to standard output, errors and exceptions to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine("[Log] " + Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("[Warning] " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("[Error] " + Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("[Exception] " + exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        // with no arguments the text is printed as it is (braces included)
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers and the project's own ones
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "LabObject", "WireHead", "Wire",
        };

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(layerNames, layerName);
        }
    }
}
