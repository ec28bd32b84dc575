/*
 * Serializable price records that pair an amount with a resource type, grouped into one array per
 * gear kind.
 */
using System;


namespace Digger
{
    [Serializable]
    public class PriceInfo
    {
        public int amount;
        public EResourceType resourceType;
    }

    [Serializable]
    public class UpgradePriceInfo
    {
        public PriceInfo[] laysers;
        public PriceInfo[] waterCools;
        public PriceInfo[] drills;
        public PriceInfo[] rockets;
    }
}
