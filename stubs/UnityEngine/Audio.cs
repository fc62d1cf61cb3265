// Stand-in for the Unity engine: audio clips and sources (no audio device: a source records what it plays).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Stand-in only: a clip is just a name.</summary>
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: the one-shots played during the current frame, with their volume (source volume times scale).</summary>
        public static readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip clip, float volume)>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShots.Add((clip, volume * volumeScale));
    }
}
