namespace DalmeBex
{
    using Digger;
    using UnityEngine;

    /// <summary>
    /// Lava sinking after the digger from above; touching it ends the run as overheating does. The
    /// object sits on the lava surface over the digger, and the rigid is a slab resting on that
    /// surface, so its bottom edge is what the digger touches.
    /// </summary>
    public class Lava : MonoSingleton<Lava>
    {
        [SerializeField]
        private float _speed = 2;

        /// <summary>
        /// Gap between the surface and the top of the digger when a run starts, and after a revive.
        /// </summary>
        [SerializeField]
        private float _startDistance = 15;

        [SerializeField]
        private float _reviveDistance = 15;

        /// <summary>
        /// The near tip shows below this gap; the radar fills from 0 at this gap to 1 at contact.
        /// </summary>
        [SerializeField]
        private float _nearDistance = 5;

        [SerializeField]
        private float _radarDistance = 15;

        [SerializeField]
        private Vector2 _size = new Vector2(20, 1);

        private AxisAlignRigid _rigid = new AxisAlignRigid();

        private RigidOwner _owner = new RigidOwner();

        public void Init(Digger digger)
        {
            this._rigid._width = this._size.x;
            this._rigid._height = this._size.y;
            this._rigid.Init();
            this._owner.SetRigid(this._rigid);
            this.SetSurface(digger, this.GetDiggerTop(digger) + this._startDistance);
        }

        public void UpdateMovement(Digger digger)
        {
            this.SetSurface(digger, this.transform.position.y - this._speed * Time.deltaTime);
        }

        public void OnRevive(Digger digger)
        {
            this.SetSurface(digger, this.GetDiggerTop(digger) + this._reviveDistance);
        }

        public Rigid GetRigid()
        {
            return this._rigid;
        }

        private void SetSurface(Digger digger, float surface)
        {
            Vector3 center = this.GetDiggerCenter(digger);
            this.transform.position = new Vector3(center.x, surface, this.transform.position.z);
            this._rigid._x = center.x;
            this._rigid._y = surface + this._rigid._height / 2;

            float distance = surface - this.GetDiggerTop(digger);
            UIController.Instance.UpdateLavaRadar(1 - Mathf.Clamp01(distance / this._radarDistance));
            if (distance < this._nearDistance)
            {
                UIController.Instance.ShowLavaNearTip();
            }
            else
            {
                UIController.Instance.HideLavaNearTip();
            }
        }

        private Vector3 GetDiggerCenter(Digger digger)
        {
            return digger.transform.TransformPoint(digger.GetCenter());
        }

        private float GetDiggerTop(Digger digger)
        {
            return this.GetDiggerCenter(digger).y + digger.GetSize().y / 2;
        }
    }
}
