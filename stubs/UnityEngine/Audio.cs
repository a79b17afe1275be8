// Stand-in for outside code: UnityEngine.AudioClip and AudioSource of the Unity engine. No sound is made: a
// source only keeps its settings and knows whether it is playing, which lasts the clip's length (in real
// time, as audio is not slowed by Time.timeScale) unless it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int samples;
        int frequency;

        /// <summary>The clip's length in seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A clip of lengthSamples samples per channel at frequency samples a second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float volumeValue = 1f;
        bool playing;
        float startedAt;
        float oneShotEnd;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        /// <summary>True while the clip plays (always once started when it loops) or a one-shot sounds.</summary>
        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                return playing && clip != null && (loop || now < startedAt + clip.length) || now < oneShotEnd;
            }
        }

        public void Play()
        {
            playing = clip != null;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        /// <summary>Sounds the clip once beside what the source plays, without changing its clip.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.realtimeSinceStartup + clip.length);
        }
    }
}
