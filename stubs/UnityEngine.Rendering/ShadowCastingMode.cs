// Stand-in for outside code: UnityEngine.Rendering.ShadowCastingMode of the Unity engine.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
