// Part of the stand-in of the Unity engine: AudioSource and AudioClip, a speaker that makes no
// sound but records what plays: each clip that plays is added to StandInHost.SoundsPlayed.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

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

        public void Play()
        {
            if (m_Clip == null)
                return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            StandInHost.RecordSound(m_Clip.name);
        }

        // Nothing keeps sounding here, so there is nothing to stop.
        public void Stop()
        {
        }
    }
}
