/*
 * Ends a particle system's live particles at staggered times by setting each remaining lifetime to
 * a Rand.Value result, instead of removing them all at once.
 */
using UnityEngine;

namespace Landetor
{
    [RequireComponent( typeof( ParticleSystem ) )]
    public class ParticleStaggerStop : MonoBehaviour
    {
        private ParticleSystem mSystem;

        private void Awake()
        {
            mSystem = GetComponent<ParticleSystem>();
        }

        public void Stop()
        {
            // Sized to the current count so GetParticles fills every live particle; SetParticles
            // then writes the changed lifetimes back.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ mSystem.particleCount ];

            mSystem.GetParticles( particles );

            for (int i = 0; i < particles.Length; i++)
            {
                particles[ i ].remainingLifetime = Rand.Value;
            }

            mSystem.SetParticles( particles, particles.Length );
        }
    }
}
