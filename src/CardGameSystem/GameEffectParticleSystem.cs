/*
 * Particle effect that plays its ParticleSystem when triggered and destroys itself after the
 * system's duration plus lifeTime seconds.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class GameEffectParticleSystem : GameEffect
    {
        public float lifeTime;
        private ParticleSystem ps;

        void Awake()
        {
            ps = GetComponent<ParticleSystem>();
            Destroy(gameObject, ps.main.duration + lifeTime);
        }

        public override void DoEffect(Deck source, Deck target, Card card)
        {
            if (ps != null)
            {
                ps.Play();
            }
        }
    }
}
