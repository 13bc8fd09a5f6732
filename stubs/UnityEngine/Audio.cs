// Stands in for the Unity engine (UnityEngine): AudioClip and AudioSource (no sound is made; playing state is kept as data).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private int m_Samples;
        [SerializeField] private int m_Channels = 1;
        [SerializeField] private int m_Frequency = 44100;

        /// <summary>A blank, silent clip of no length.</summary>
        public AudioClip()
        {
        }

        /// <summary>Length in seconds (samples / frequency).</summary>
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        /// <summary>Length in samples (per channel).</summary>
        public int samples { get { return m_Samples; } }

        public int channels { get { return m_Channels; } }

        public int frequency { get { return m_Frequency; } }

        /// <summary>A silent clip of lengthSamples samples per channel at frequency Hz.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = Math.Max(0, lengthSamples);
            clip.m_Channels = Math.Max(1, channels);
            clip.m_Frequency = Math.Max(1, frequency);
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        private bool m_Playing;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>0..1 (clamped).</summary>
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        /// <summary>True from Play (with a clip) until Stop.</summary>
        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            m_Playing = m_Clip != null;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>Would play the clip once over whatever the source plays (there is no sound here); it does not change clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
