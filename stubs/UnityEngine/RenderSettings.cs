// Stand-in for outside code: UnityEngine.RenderSettings of the Unity engine (the scene's render settings that
// the game switches; nothing is drawn).
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
