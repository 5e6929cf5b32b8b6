// Stand-in of the Unity engine (not the engine itself): the log, time, input devices, the attributes
// and the asset types that the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, "", LogType.Log);

        public static void LogWarning(object message) => Write(message, "", LogType.Warning);

        public static void LogError(object message) => Write(message, "", LogType.Error);

        public static void LogException(Exception exception) =>
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);

        // Draws in the editor's scene view only, so nothing here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        static void Write(object message, string stackTrace, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Time
    {
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
        public static float time => frameCount * fixedDeltaTime;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None,
        E,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Alpha6,
        Alpha7,
        Alpha8,
        Alpha9,
        LeftShift,
        RightShift
    }

    // The input devices; the host sets what is pressed for one frame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>();
        internal static Vector2 axes;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);

        public static float GetAxisRaw(string axisName) =>
            axisName == "Horizontal" ? axes.x : axisName == "Vertical" ? axes.y : throw new ArgumentException("Input Axis " + axisName + " is not setup.");

        internal static void EndFrame()
        {
            held.Clear();
            pressed.Clear();
            buttons.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    // A blank placeholder sprite: it has its asset's name and no pixels.
    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object { }

    public sealed class AnimationClip : Object { }
}
