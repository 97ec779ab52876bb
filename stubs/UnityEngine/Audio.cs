// Plain stand-in for Unity's UnityEngine.AudioSource and AudioClip: not the engine. Nothing is heard;
// a source only keeps track of whether its clip would still be playing in game time.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom,
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float minDistance = 1;
        public float maxDistance = 500;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        // Plays the clip whenever the source becomes enabled and active.
        public bool playOnAwake = true;

        [NonSerialized]
        private bool m_Playing;
        [NonSerialized]
        private double m_EndTime;

        public bool isPlaying => m_Playing && running && Host.now < m_EndTime;

        public void Play()
        {
            if (!running || clip == null)
                return;
            m_Playing = true;
            m_EndTime = Host.now + clip.length;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            if (playOnAwake)
                Play();
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            m_Playing = false;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        private AudioClip()
        {
        }

        /// <summary>
        /// A blank clip lasting lengthSamples / frequency seconds.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0 };
        }
    }
}
