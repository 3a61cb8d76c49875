// Stand-in for the Unity engine: audio. Nothing is heard; each source keeps a record of the clips
// it played, which the host reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public readonly List<AudioClip> played = new List<AudioClip>();
        bool playing;
        float startedAt;

        public bool isPlaying => playing && clip != null && (loop || Time.time < startedAt + clip.length);

        public void PlayOneShot(AudioClip oneShot) => played.Add(oneShot);

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
            played.Add(clip);
        }

        public void Stop() => playing = false;
    }
}
