// Stand-in for the Unity engine's Input, Touch, TouchPhase, KeyCode, Time and Debug (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Input for one frame; the console queues them, one per frame.
    internal sealed class InputFrame
    {
        public KeyCode key;
        public Touch[] touches = new Touch[0];
        public bool down, held, up;
    }

    public static class Input
    {
        internal static readonly Queue<InputFrame> queue = new Queue<InputFrame>();
        static InputFrame cur = new InputFrame();
        static Vector3 mouse;

        internal static void NextFrame()
        {
            cur = queue.Count > 0 ? queue.Dequeue() : new InputFrame();
            if (cur.touches.Length > 0) mouse = cur.touches[0].position;
        }

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && cur.key == key;
        /// <summary>
        /// Only the name "Fire1" is recognized here, and it reads the same press flag as the left
        /// mouse button. Any other name gives false, whereas Unity throws an ArgumentException for
        /// a button that is not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && cur.down;
        /// <summary>
        /// Only button 0 ever reports here; buttons 1 and 2 always give false, unlike Unity, which
        /// reports them.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && cur.down;
        public static bool GetMouseButton(int button) => button == 0 && cur.held;
        public static bool GetMouseButtonUp(int button) => button == 0 && cur.up;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => cur.touches.Length;
        public static Touch GetTouch(int index) => cur.touches[index];

        internal static void Key(KeyCode key) => queue.Enqueue(new InputFrame { key = key });

        // Fingers move from their start points by the given total deltas over a few frames
        // (Began, Moved..., Ended); the first finger is also the left mouse button.
        internal static void Gesture(Vector2[] starts, Vector2[] deltas, int moves)
        {
            var pos = (Vector2[])starts.Clone();
            for (int f = 0; f <= moves + 1; f++)
            {
                var frame = new InputFrame { touches = new Touch[starts.Length], held = f <= moves, down = f == 0, up = f == moves + 1 };
                for (int i = 0; i < starts.Length; i++)
                {
                    Vector2 d = f >= 1 && f <= moves ? deltas[i] / moves : Vector2.zero;
                    pos[i] += d;
                    TouchPhase phase = f == 0 ? TouchPhase.Began : f > moves ? TouchPhase.Ended : TouchPhase.Moved;
                    frame.touches[i] = new Touch { fingerId = i, position = pos[i], deltaPosition = d, phase = phase };
                }
                queue.Enqueue(frame);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineLoop.Print(message == null ? "Null" : message.ToString());
        public static void LogWarning(object message) => EngineLoop.Print("WARNING: " + (message ?? "Null"));
        public static void LogError(object message) => EngineLoop.Print("ERROR: " + (message ?? "Null"));
        public static void LogException(Exception e) => EngineLoop.Print("EXCEPTION: " + e);
    }
}
