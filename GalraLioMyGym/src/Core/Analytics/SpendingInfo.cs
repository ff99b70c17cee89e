/*
 * Identifies the item behind a currency change. Money events are dropped unless both the type and
 * the id are non-empty.
 */
namespace GalraLio.MyGym.Core.Analytics
{
    public class SpendingInfo
    {
        public string ItemType { get; private set; }
        public string ItemId { get; private set; }

        public SpendingInfo(string itemType, string itemId)
        {
            ItemType = itemType;
            ItemId = itemId;
        }

        /// <summary>
        /// Each read builds a new instance, and that instance is never valid.
        /// </summary>
        public static SpendingInfo Empty => new SpendingInfo(null, null);
        public bool IsValid => !string.IsNullOrEmpty(ItemType) && !string.IsNullOrEmpty(ItemId);

        public override string ToString()
        {
            // ("Booster", "42") prints "Booster : 42".
            return string.Format("{0} : {1}", ItemType, ItemId);
        }
    }
}
