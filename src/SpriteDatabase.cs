/*
 * Holds serialized sprite tables for gear levels, attribute icons and small resource icons,
 * reached through a static instance. An owner must call CreateInstance before Instance() returns
 * this object, and DestoryInstance clears it; until CreateInstance runs, Instance() returns null.
 * Gear sprites are indexed by level, and attribute and resource icons by their enum value.
 */
using System;
using UnityEngine;

namespace Digger
{
    [Serializable]
    public class SpriteDatabase
    {
        [SerializeField]
        Sprite[] _layserSprites;
        [SerializeField]
        Sprite[] _waterCoolSprites;
        [SerializeField]
        Sprite[] _engineSprites;
        [SerializeField]
        Sprite[] _drillSprites;

        [SerializeField]
        Sprite[] _attributeSprites;
        [SerializeField]
        Sprite[] _resSmallSprites;


        private static SpriteDatabase _inst = null;
        public static SpriteDatabase Instance()
        {
            return _inst;
        }

        public void CreateInstance()
        {
            _inst = this;
        }

        public void DestoryInstance()
        {
            _inst = null;
        }

        public int GetConfiguratedMaxLevel()
        {
            // The highest configured level is the length of the longest of the four gear arrays;
            // for example, lengths 5, 6, 4 and 5 give 6.
            return Math.Max(_drillSprites.Length, Mathf.Max(_engineSprites.Length, Mathf.Max(_waterCoolSprites.Length, _layserSprites.Length)));
        }

        public Sprite GetAttributeIcon(EAttributeType attrType)
        {
            int typeIndex = (int) attrType;
            // Only the upper bound is checked; an enum value past the end of the table throws
            // ArgumentOutOfRangeException carrying that value.
            if (typeIndex >= _attributeSprites.Length)
            {
                throw new ArgumentOutOfRangeException("attrType", attrType, null);
            }

            return _attributeSprites[typeIndex];
        }

        public Sprite GetResourceSmallIcon(EResourceType resourceType)
        {
            int resIndex = (int) resourceType;
            if (resIndex >= _resSmallSprites.Length)
            {
                throw new ArgumentOutOfRangeException("resourceType", resourceType, null);
            }

            return _resSmallSprites[resIndex];
        }

        public Sprite GetUpgrableComponentSprite(EGearType gearType, int level)
        {
            switch (gearType)
            {
                case EGearType.Driller:
                    // A level outside the chosen array throws IndexOutOfRangeException from the
                    // array access.
                    return _drillSprites[level];
                case EGearType.WaterCool:
                    return _waterCoolSprites[level];
                case EGearType.Rocket:
                    return _engineSprites[level];
                case EGearType.Layser:
                    return _layserSprites[level];
                // Empty and unknown gear kinds have no sprite table, so they throw.
                case EGearType.Empty:
                default:
                    throw new ArgumentOutOfRangeException("gearType", gearType, null);
            }
        }
    }
}
