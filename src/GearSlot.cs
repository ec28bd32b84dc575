/*
 * `GearSlot` holds one `Gear` on the digger, along with links to up to four neighbour slots.
 * `Init` builds rigids from the slot size and gear type, reads level-based stats from `GameData`,
 * and asks the digger for a visual. The `Add` methods set a type, run `Init` and then call the
 * digger's `OnLevelUpOver`. `LayserUpdator` sweeps an angle back and forth between the negative
 * and positive maximum and turns it into a direction from the gear's rigid transform. `Reset`
 * restores the type captured in `Awake` and drops the links and the visual.
 */
namespace Digger
{
    using DalmeBex;
    using System;
    using UnityEngine;

    public class LayserUpdator : GearUpdator
    {
        /// <summary>
        /// Angle in degrees about Z, kept within plus or minus `_maxRotation`.
        /// </summary>
        private float _rotation;

        public float _rotationSpeed;

        public float _radius;

        private EAxis _currentDirection;

        public float _maxRotation = 45.0f;

        public override void Update()
        {
            // X means the angle is increasing; any other value means decreasing. For example, with
            // a speed of 90 and a maximum of 45, the angle goes from 0 to 45 in 0.5 seconds,
            // clamps and flips direction, then takes 1 second to reach -45.
            if (this._currentDirection == EAxis.X)
            {
                this._rotation += this._rotationSpeed * Time.deltaTime;
                if (this._rotation >= this._maxRotation)
                {
                    this._rotation = this._maxRotation;
                    this._currentDirection = EAxis.NX;
                }
            }
            else
            {
                this._rotation -= this._rotationSpeed * Time.deltaTime;
                if (this._rotation <= -this._maxRotation)
                {
                    this._rotation = -this._maxRotation;
                    this._currentDirection = EAxis.X;
                }
            }
        }

        public Quaternion GetRotation()
        {
            return Quaternion.Euler(new Vector3(0, 0, this._rotation));
        }

        public Vector3 GetDirection()
        {
            Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, this._rotation));
            // Rotates the opposite of the transform's up vector by the current angle, so an angle
            // of 0 points straight along the slot's down. This needs `_gear._rigid` to be set,
            // which `GearSlot.Init` does.
            Vector3 direction = rotation * (-this._gear._rigid._transform.up);
            direction.Normalize();
            return direction;
        }
    }

    public class GearSlot : MonoBehaviour
    {
        // rigid
        [SerializeField]
        private Vector2 _size;

        [SerializeField]
        private Gear _gear;

        // neighour
        public GearSlot _left;

        public GearSlot _right;

        public GearSlot _up;

        public GearSlot _down;

        private Digger _digger;

        private GameObject _visual;

        private Action _onAddGear;

        /// <summary>
        /// Captured in `Awake` from the serialized gear so that `Reset` can restore it after an
        /// `Add` method changes the type.
        /// </summary>
        private EGearType _defaultGearType = EGearType.Empty;

        public Rigid Rigid
        {
            get
            {
                return this._gear._rigid;
            }
        }

        public GameObject Visual
        {
            get
            {
                return this._visual;
            }
        }

        public Rigid DamageRigid
        {
            get
            {
                return this._gear._damageRigid;
            }
        }

        public bool Occupy
        {
            get
            {
                // Any type other than Empty counts as occupied.
                return this._gear._type != EGearType.Empty;
            }
        }

        public Gear Gear
        {
            get
            {
                return this._gear;
            }
        }

        public Vector2 Size
        {
            get
            {
                return this._size;
            }
        }

        public Digger Digger
        {
            get
            {
                return this._digger;
            }
            set
            {
                this._digger = value;
            }
        }

        private void Awake()
        {
            this._defaultGearType = this._gear._type;
        }

        public void Die()
        {
            // This needs `Init` to have created the visual. `Revive` shows it again.
            this._visual.SetActive(false);
            FXPool.Instance.Play(this._visual.transform.position, EFXType.Exploid);
        }

        public void Revive()
        {
            this._visual.SetActive(true);
        }

        public void Init()
        {
            // The rigids, stats and visual all follow the current type, so the type must be set
            // first and `Digger` must be assigned.
            this.InitGearRigid();
            this.InitGearAttribute();
            this._visual = this._digger.CreateGearVisual(this._gear._type, this);
        }

        public void ShowBuff(bool enable, EGearType type)
        {
            if (type == this._gear._type)
            {
                GearVisual visual = this._visual.GetComponent<GearVisual>();
                visual.ShowBuff(enable);
            }
        }

        public void ShowDebuff(bool enable, EGearType type)
        {
            if (type == this._gear._type)
            {
                GearVisual visual = this._visual.GetComponent<GearVisual>();
                visual.ShowDebuff(enable);
            }
        }

        /// <summary>
        /// Does nothing for non-rocket slots. A flame shows only when the slot above is empty or
        /// absent. Super mode swaps in the super flame, so the two flames are never both on.
        /// </summary>
        public void SetRocketFire()
        {
            if (this._gear._type == EGearType.Rocket)
            {
                RocketVisual visual = this._visual.GetComponent<RocketVisual>();
                GameObject fire = visual.GetFire();
                GameObject superFire = visual.GetSuperFire();
                bool upEnable = true;
                if (this._up != null)
                {
                    upEnable = !this._up.Occupy;
                }
                if (this._digger.SuperMode())
                {
                    superFire.SetActive(upEnable);
                    fire.SetActive(false);
                }
                else
                {
                    fire.SetActive(upEnable);
                    superFire.SetActive(false);
                }
            }
        }

        public void Reset()
        {
            this._gear.Reset(this._defaultGearType);
            this._left = null;
            this._right = null;
            this._up = null;
            this._down = null;
            // All links and the digger are cleared, so they must be set again before `Init`.
            this._digger = null;
            if (this._visual != null)
            {
                GameObject.Destroy(this._visual);
                this._visual = null;
            }
        }

        private void InitGearRigid()
        {
            // A driller gets two rigids. Collision uses full width and half height with `_y` at a
            // quarter of the height, and damage uses the full size. For example, size (1,2) gives
            // a collision rigid of 1x1 with `_y` 0.5 and a damage rigid of 1x2.
            if (this._gear._type == EGearType.Driller)
            {
                TransformRigid rigid = new TransformRigid();
                rigid._width = this._size.x;
                rigid._height = this._size.y / 2;
                rigid._y = this._size.y / 4;
                rigid._transform = this.transform;
                rigid.Init();
                this._gear._rigid = rigid;
                this._gear.SetRigid(this._gear._rigid);

                TransformRigid damageRigid = new TransformRigid();
                damageRigid._width = this._size.x;
                damageRigid._height = this._size.y;
                damageRigid._transform = this.transform;
                damageRigid.Init();
                this._gear._damageRigid = damageRigid;
                this._gear.SetRigid(this._gear._damageRigid);
            }
            else
            {
                // Every other type gets a single collision rigid the size of the slot and no
                // damage rigid.
                TransformRigid rigid = new TransformRigid();
                rigid._width = this._size.x;
                rigid._height = this._size.y;
                rigid._transform = this.transform;
                rigid.Init();
                this._gear._rigid = rigid;
                this._gear.SetRigid(this._gear._rigid);
            }
        }

        private void InitGearAttribute()
        {
            GameData gameData = Game.Instance.GameData;
            // Stats are looked up by each gear's upgrade level. Rockets carry no weight and water
            // coolers produce no heat. Other types keep their current values, which `Reset` sets
            // to zero.
            switch (this._gear._type)
            {
                case EGearType.Driller:
                    this._gear._heatPerSec = Game.Instance.GetHeatPerSecDriller(gameData._drillerLevel);
                    this._gear._attribute = Game.Instance.GetDrillerAttribute(gameData._drillerLevel);
                    this._gear._weight = Game.Instance.GetDrillerWeight(gameData._drillerLevel);
                    break;
                case EGearType.Rocket:
                    this._gear._heatPerSec = Game.Instance.GetHeatPerSecRocket(gameData._rocketLevel);
                    this._gear._attribute = Game.Instance.GetRokectAttribute(gameData._rocketLevel);
                    this._gear._weight = 0;
                    break;
                case EGearType.WaterCool:
                    this._gear._heatPerSec = 0;
                    this._gear._attribute = Game.Instance.GetWatercoolAttribute(gameData._watercoolLevel);
                    this._gear._weight = Game.Instance.GetWatercoolWeight(gameData._watercoolLevel);
                    break;
                case EGearType.Layser:
                    this._gear._heatPerSec = Game.Instance.GetHeatPerSecLayser(gameData._layserlevel);
                    this._gear._attribute = Game.Instance.GetLayserAttribute(gameData._layserlevel);
                    this._gear._weight = Game.Instance.GetLayserWeight(gameData._layserlevel);
                    break;
                default:
                    break;
            }
        }

        public void SetGear(EGearType type)
        {
            // Only the type and rigids change here; stats and the visual are not rebuilt.
            this._gear._type = type;
            this.InitGearRigid();
        }

        public void SetAddGearListener(Action listener)
        {
            this._onAddGear = listener;
        }

        public void OnAddGear()
        {
            // The listener is optional; the gear list for this slot is shown either way.
            if (this._onAddGear != null)
            {
                this._onAddGear();
            }

            UIController.Instance.ShowGearList(this);
        }

        public void AddDriller()
        {
            this._gear._type = EGearType.Driller;
            this.Init();
            this._digger.OnLevelUpOver();
        }

        public void AddRocket()
        {
            this._gear._type = EGearType.Rocket;
            this.Init();
            // The flame is set right after `Init` creates the rocket visual.
            this.SetRocketFire();

            this._digger.OnLevelUpOver();
        }

        public void AddWatercool()
        {
            this._gear._type = EGearType.WaterCool;
            this.Init();
            this._digger.OnLevelUpOver();
        }

        public void AddLayser()
        {
            this._gear._type = EGearType.Layser;
            // The updator is created and bound to this gear before `Init`; among the add methods,
            // only `AddLayser` attaches an updator.
            LayserUpdator updator = new LayserUpdator();
            updator._rotationSpeed = Game.Instance.LayserRotationSpeed;
            updator._radius = Game.Instance.LayserRadius;
            updator._maxRotation = Game.Instance.LayserMaxRotation;
            this._gear._updator = updator;
            this._gear._updator.SetGear(this._gear);
            this.Init();
            this._digger.OnLevelUpOver();
        }
    }
}
