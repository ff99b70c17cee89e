/*
 * Pair of item type and item id whose setters are private, so they can only be set through the
 * constructor. Empty is the default struct with both strings null, so IsValid stays false until
 * both strings are non-empty.
 */
namespace GalraLio.MyGym.Core.Analytics
{
    public struct MoneyInfo
    {
        public MoneyInfo(string itemType, string itemId)
        {
            this.itemType = itemType;
            this.itemId = itemId;
        }

        public string itemType { get; private set; }

        public string itemId { get; private set; }

        public static MoneyInfo Empty => default(MoneyInfo);

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(itemType) && !string.IsNullOrEmpty(itemId); }
        }

        public override string ToString()
        {
            return string.Format($"{itemType} : {itemId}");
        }
    }
}
