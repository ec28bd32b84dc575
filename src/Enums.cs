/*
 * Shared enumerations for the game's attributes, axes, buffs, effects, gear, ground, resources,
 * gifts, items, leaderboards, reward timing and shop items. Several end with a Count member whose
 * value equals the number of members before it. Several use a large explicit value as a sentinel,
 * far above the ordinal values.
 */
using System;

namespace Digger
{
    public enum EAttributeType
    {
        Power,
        Heat,
        Speed
    }

    public enum EAxis
    {
        X,
        Y,
        NX,
        NY,
        /// <summary>
        /// Unknown lies far above the four direction values, so it cannot match any of them.
        /// </summary>
        Unknown = 0x0fffffff
    }

    public enum EBuff
    {
        SuperMode,
        Gold,
        Driller,
        Layser,
        Rocket,
        Watercool,
        Diamond,
        /// <summary>
        /// Count is 7, the number of buffs before it; NONE sits far above that range.
        /// </summary>
        Count,
        NONE = 0x0fffffff
    }

    public enum EFXType
    {
        SoilDestroy,
        RockDestroy,
        IceDestroy,
        Exploid,
        Unknown = 0x0fffffff
    }

    public enum EGearType
    {
        Driller,
        WaterCool,
        Rocket,
        Layser,
        Empty = 0x0fffffff
    }

    public enum EGroundType
    {
        Soil,
        Rock,
        Bomb,
        Ice,
        Buff,
        Empty = 0x0fffffff
    }

    public enum EResourceType
    {
        Gold,
        Gem
    }

    public enum GiftType
    {
        FirstBuy,
        GoldenCoin,
        Diamond,
        Resource,
        TimeLimit,
        Count,
        /// <summary>
        /// Invalid is 0xff, above the five gift kinds and Count.
        /// </summary>
        Invalid = 0xff
    }

    [Serializable]
    public enum ItemType
    {
        Gold,
        Diamond,
        Count
    }

    public enum LeaderboardType
    {
        Junior,
        Senior,
        Master,
        Count
    }

    public enum RewardItemTimeType
    {
        Old,
        Current,
        New
    }

    [Serializable]
    public enum ShopItemType
    {
        Gold_1,
        Gold_2,
        Gold_3,
        Diamond_1,
        Diamond_2,
        Diamond_3,
        Count
    }
}
