// Stand-in for Unity's ParticleSystem and ParticleSystemRenderer (engine part): no particles are made. The
// system keeps its settings (the main and emission modules are handles onto them, as in Unity) and plays
// for its duration of engine time, or until stopped when it loops.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] float m_RateOverTime = 10f;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && (m_Looping || Time.time < startTime + m_Duration); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        /// <summary>
        /// Unlike Unity, whose Play also starts child particle systems by default, this starts only
        /// this system and restarts its clock from the current time.
        /// </summary>
        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        void Awake()
        {
            if (m_PlayOnAwake)
                Play();
        }

        /// <summary>
        /// This keeps only a single constant, unlike Unity's, which can also hold two constants or
        /// curves.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>
        /// This keeps only one color, unlike Unity's, which can also hold gradients.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.m_Duration; }
                set { system.m_Duration = value; }
            }

            public bool loop
            {
                get { return system.m_Looping; }
                set { system.m_Looping = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.m_StartColor; }
                set { system.m_StartColor = value.color; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.m_RateOverTime; }
                set { system.m_RateOverTime = value.constant; }
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        internal override string DefaultShader
        {
            get { return "Particles/Standard Unlit"; }
        }
    }
}
