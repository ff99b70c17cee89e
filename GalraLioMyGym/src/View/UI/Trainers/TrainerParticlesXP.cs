/*
 * Plays a child ParticleSystem with a capped particle count. Awake caches the system and its main
 * module, and Play sets maxParticles to the smaller of the request and the field before playing.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Trainers
{
    public class TrainerParticlesXP : MonoBehaviour
    {
        public int maxParticles = 25;

        private ParticleSystem particles;
        private ParticleSystem.MainModule mainModule;

        private void Awake()
        {
            particles = GetComponentInChildren<ParticleSystem>();
            if (particles != null)
            {
                mainModule = particles.main;
            }
        }

        public void Play(int count = 20)
        {
            if (particles != null)
            {
                // Example: Play(40) with maxParticles 25 caps the count at 25; Play() with no
                // argument asks for 20.
                mainModule.maxParticles = Mathf.Min(maxParticles, count);
                particles.Play();
            }
        }
    }
}
