// Stand-in for outside code: UnityEngine.Animation of the Unity engine (the legacy animation component).
// It carries no clips, so, as in the engine for a component without a clip, Play starts nothing.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        /// <summary>Plays the default clip; false, as there is none.</summary>
        public bool Play()
        {
            return false;
        }
    }
}
