/*
 * Controls a gear visual's buff and debuff particle effects. `Start` stops both so a new visual
 * begins with neither playing, `ShowBuff` and `ShowDebuff` each play or stop one effect, and
 * `ResetBuff` stops both.
 */
namespace Digger
{
    using DalmeBex;
    using UnityEngine;

    public class GearVisual : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _buffFX;
        [SerializeField]
        private ParticleSystem _debuffFX;

        private void Start()
        {
            this.ResetBuff();
        }

        public void ResetBuff()
        {
            this._buffFX.Stop();
            this._debuffFX.Stop();
        }

        public void ShowBuff(bool enable)
        {
            if (enable)
            {
                this._buffFX.Play();
            }
            else
            {
                this._buffFX.Stop();
            }
        }

        public void ShowDebuff(bool enable)
        {
            if (enable)
            {
                this._debuffFX.Play();
            }
            else
            {
                this._debuffFX.Stop();
            }
        }
    }
}
