// Stand-in for outside code: the host side of the Unity engine's input (the stand-in's own, not an engine
// API). Each call takes effect at the next frame.
namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>A finger touches the screen there (or moves there while down).</summary>
        public static void PointerDown(Vector2 screenPosition)
        {
            Input.wantPressed = true;
            Input.wantPosition = screenPosition;
        }

        /// <summary>The finger leaves the screen.</summary>
        public static void PointerUp()
        {
            Input.wantPressed = false;
        }

        /// <summary>A touch and release at one point: two frames.</summary>
        public static void Tap(Vector2 screenPosition)
        {
            PointerDown(screenPosition);
            Frame();
            PointerUp();
            Frame();
        }

        public static void KeyDown(KeyCode key)
        {
            Input.wantKeys.Add(key);
        }

        public static void SetGyroAttitude(Quaternion attitude)
        {
            Input.gyro.attitude = attitude;
        }
    }
}
