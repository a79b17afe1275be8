// Stand-in for outside code: UnityEngine.Playables of the Unity engine (PlayableAsset, PlayableDirector,
// PlayState). There are no tracks: a director plays its asset's duration of game time, then stops.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        /// <summary>The asset's length in seconds; the setter is the stand-in's own, for the host.</summary>
        public virtual double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        double time;

        public PlayableAsset playableAsset { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        public void Play()
        {
            time = 0d;
            state = PlayState.Playing;
        }

        public void Stop()
        {
            time = 0d;
            state = PlayState.Paused;
        }

        internal override void EngineFrame()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration - 1e-4) Stop();
        }
    }
}
