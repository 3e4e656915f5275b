// Part of the stand-in of the Unity engine: AudioSource and AudioClip, a speaker that makes no
// sound but records what plays: each clip that plays on an unmuted source is added to
// StandInHost.SoundsPlayed. A clip plays for its length in real time, a looping one until Stop.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f,
            };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private double playingUntil = -1;
        [NonSerialized] private bool playingLoop;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        // Plays the clip whenever the source becomes enabled and active.
        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        internal override void OnEnabledByEngine()
        {
            if (m_PlayOnAwake && m_Clip != null)
                Play();
        }

        public bool isPlaying
        {
            get { return playingLoop || Time.realtimeSinceStartupAsDouble < playingUntil; }
        }

        public void Play()
        {
            if (!CanPlay(m_Clip))
                return;
            playingLoop = m_Loop;
            playingUntil = Time.realtimeSinceStartupAsDouble + m_Clip.length;
            Sound(m_Clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            PlayOneShot(oneShot, 1f);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (!CanPlay(oneShot))
                return;
            playingUntil = Math.Max(playingUntil, Time.realtimeSinceStartupAsDouble + oneShot.length);
            Sound(oneShot);
        }

        public void Stop()
        {
            playingLoop = false;
            playingUntil = -1;
        }

        private bool CanPlay(AudioClip toPlay)
        {
            if (toPlay == null)
                return false;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        private void Sound(AudioClip played)
        {
            if (!m_Mute)
                StandInHost.RecordSound(played.name);
        }
    }
}
