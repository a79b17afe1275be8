// Stand-in for outside code: UnityEngine.Time of the Unity engine, advanced by the stand-in's frame loop (Host).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Equals time here, while the engine's fixedTime moves in fixed-timestep steps.
        /// </summary>
        public static float fixedTime => time;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
        }
    }
}
