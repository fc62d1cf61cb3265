// Stand-in for the Unity engine: audio clips and sources (no audio device: a source records what it plays).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }

        /// <summary>Stand-in only: a clip is a name and a length in seconds.</summary>
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float panStereo { get; set; }
        public bool loop { get; set; }

        /// <summary>From Play until Stop, or until the clip's length has passed when it does not loop.</summary>
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length);

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }
}
