// Stand-in for outside code: UnityEngine.ParticleSystem of the Unity engine. No particles exist: the system
// keeps whether it plays and whether its emission module is on. A system plays from the start, as the
// engine's do by default (play on awake).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing = true;
        bool emissionEnabled = true;

        /// <summary>A view of the system's emission settings: changing it changes the system.</summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public EmissionModule emission => new EmissionModule { system = this };

        public bool isPlaying => playing;

        /// <summary>The colour new particles start with.</summary>
        public Color startColor { get; set; } = Color.white;

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        /// <summary>Fast-forwards the system by t seconds, then pauses it.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            playing = false;
        }
    }
}
