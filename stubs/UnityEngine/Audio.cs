// Stand-in for Unity's engine (UnityEngine): silent audio that keeps what plays, so host/ and the tests can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    /// <summary>Plays in unscaled time: a clip that does not loop stops at its end.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute, loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;
        /// <summary>Every clip given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        float Elapsed { get { return Time.unscaledTime - m_StartTime; } }
        public bool isPlaying { get { return m_Playing && clip != null && (loop || Elapsed < clip.length); } }
        public float time { get { return isPlaying ? (loop ? Elapsed % clip.length : Elapsed) : 0; } }

        public void Play() { m_Playing = true; m_StartTime = Time.unscaledTime; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
    }
}
