/*
 * `GearUpdator` is an abstract per-frame behaviour that `SetGear` binds to one `Gear`. `Gear` is a
 * serializable record of what a slot holds: type, heat per second, collision and damage rigids,
 * attribute and weight values, and an optional updator. `Reset` sets a given type and clears every
 * other field.
 */
namespace Digger
{
    using DalmeBex;
    using System;
    using UnityEngine;

    public abstract class GearUpdator
    {
        protected Gear _gear;

        protected GearUpdator()
        {
        }

        public abstract void Update();

        public void SetGear(Gear gear)
        {
            this._gear = gear;
        }
    }

    [Serializable]
    public class Gear : RigidOwner
    {
        public EGearType _type = EGearType.Empty;

        public float _heatPerSec;

        public TransformRigid _rigid;

        public TransformRigid _damageRigid;

        public float _attribute;

        public float _weight;

        public GearUpdator _updator;

        public Gear() : base()
        {
        }

        public void Reset(EGearType defaultType)
        {
            this._type = defaultType;
            this._heatPerSec = 0;
            this._rigid = null;
            this._damageRigid = null;
            this._updator = null;
            this._attribute = 0;
            this._weight = 0;
        }
    }
}
