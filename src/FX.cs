/*
 * Plays every particle system under this object as one effect, and ends it once the longest of
 * them should be over. Awake measures that length, and Play restarts the clock. FXPool calls
 * UpdateFX for each active effect, which advances the clock by the frame time until Stop hands the
 * effect back to FXPool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Digger
{
    public class FX : MonoBehaviour
    {
        /// <summary>
        /// Longest start delay plus start lifetime of any child system; zero when there are none,
        /// so the effect stops on its first update.
        /// </summary>
        float _duration = 0;
        float _timer = 0;
        bool _playing = false;
        EFXType _type = EFXType.Unknown;
        List<ParticleSystem> _particles = new List<ParticleSystem>();

        void Awake()
        {
            _particles.AddRange(GetComponentsInChildren<ParticleSystem>());
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem particle = _particles[i];
                // A system with delay 0.5 and lifetime 1 gives 1.5; beside one with 0 and 2, the
                // effect lasts 2.
                float solo_duration = particle.startDelay + particle.startLifetime;
                _duration = Mathf.Max(solo_duration, _duration);
            }
        }
        public void SetType(EFXType type)
        {
            _type = type;
        }

        public EFXType GetType()
        {
            return _type;
        }

        public void Play()
        {
            _playing = true;
            _timer = 0;
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem particle = _particles[i];
                // withChildren is false because the list already holds every nested system, so
                // each is started once.
                particle.Play(false);
            }
        }

        public void UpdateFX()
        {
            if (_playing)
            {
                _timer += Time.deltaTime;
                if (_timer >= _duration)
                {
                    Stop();
                }
            }
        }

        public void Stop()
        {
            _playing = false;
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem particle = _particles[i];
                particle.Stop(false);
            }
            // Deactivates this object and puts it on its type's free list, so SetType must have
            // been called first.
            FXPool.Instance.Destroy(this);
        }
    }

}
