/*
 * Serializable pairing of an item type with a count, one by default.
 */
namespace Digger
{
    [System.Serializable]
    public class RewardItemData
    {
        public ItemType itemType;
        public int amount = 1;
    }
}
