// Stand-in for Unity's AudioClip, AudioSource and AudioListener (engine part): no sound is made. A source
// keeps its settings and "plays" a clip for the clip's length of engine time (unscaled, as audio is).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        bool playing;
        float playEnd;
        float oneShotEnd;

        public AudioClip clip
        {
            get { return m_audioClip; }
            set { m_audioClip = value; }
        }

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

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        // True while the clip or a one-shot is still sounding.
        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                return playing && (m_Loop || now < playEnd) || now < oneShotEnd;
            }
        }

        public void Play()
        {
            if (m_audioClip == null || !isActiveAndEnabled)
                return;
            playing = true;
            playEnd = Time.unscaledTime + Duration(m_audioClip);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        /// <summary>
        /// Pause only clears playing and keeps no position, so a later Play runs the full length
        /// again, while Unity's source keeps its place for UnPause, which this stub lacks.
        /// </summary>
        public void Pause()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled)
                return;
            oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + Duration(clip));
        }

        float Duration(AudioClip played)
        {
            return played.length / Mathf.Max(Mathf.Abs(m_Pitch), 0.01f);
        }

        void OnEnable()
        {
            if (m_PlayOnAwake)
                Play();
        }

        void OnDisable()
        {
            Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }

        public static float volume { get; set; } = 1f;
    }
}
