// Stand-in for outside code: UnityEngine.Input of the Unity engine. There is no device: the host feeds the
// pointer (a touch that the engine also reports as the mouse, as on a phone), keys and the gyroscope through
// Host, and each frame turns that into this frame's state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
    }

    public static class Input
    {
        // What the host asks for; read at the start of the next frame.
        internal static bool wantPressed;
        internal static Vector2 wantPosition;
        internal static readonly HashSet<KeyCode> wantKeys = new HashSet<KeyCode>();

        static bool _pressed, _down, _up;
        static Vector2 _position, _delta;
        static Touch[] _touches = new Touch[0];
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static Vector3 mousePosition => _position;
        public static int touchCount => _touches.Length;
        public static Touch[] touches => (Touch[])_touches.Clone();

        public static bool GetMouseButton(int button) { return button == 0 && _pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        /// <summary>"Mouse X" and "Mouse Y": the pointer's movement this frame, at the engine's default sensitivity 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return _delta.x * 0.1f;
            if (axisName == "Mouse Y") return _delta.y * 0.1f;
            return 0f;
        }

        internal static void NextFrame()
        {
            bool wasPressed = _pressed;
            Vector2 previous = _position;
            _pressed = wantPressed;
            _down = _pressed && !wasPressed;
            _up = !_pressed && wasPressed;
            if (_pressed) _position = wantPosition;
            _delta = _down ? Vector2.zero : _position - previous;
            if (_pressed || _up)
            {
                TouchPhase phase = _down ? TouchPhase.Began : _up ? TouchPhase.Ended : _delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                _touches = new[] { new Touch { position = _position, phase = phase } };
            }
            else
            {
                _touches = new Touch[0];
            }
            _keysDown.Clear();
            _keysDown.UnionWith(wantKeys);
            wantKeys.Clear();
            Physics.MouseEvents(_down, _pressed, _up, _position);
        }

        internal static void Reset()
        {
            wantPressed = _pressed = _down = _up = false;
            wantPosition = _position = _delta = Vector2.zero;
            _touches = new Touch[0];
            wantKeys.Clear();
            _keysDown.Clear();
            gyro.enabled = false;
            gyro.attitude = Quaternion.identity;
        }
    }
}
