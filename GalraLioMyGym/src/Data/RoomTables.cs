namespace GalraLio.MyGym.Data
{
    /// <summary>One row of the club style table: from a style level (reached with stylePoints), the room's visitor capacity.</summary>
    public class StyleCapacity
    {
        public int level;
        public int stylePoints;
        public int capacity;
    }

    /// <summary>One row of the wall and floor shop (keyed by id): an interior item and its price.</summary>
    public class WallFloorShopItem
    {
        public int id;
        public string locNameId;
        public Cost.CostType price_type = Cost.CostType.CoinsOnly;
        public int price_value;
        public int level;

        public Cost price => new Cost(price_type, price_value, level);
    }

    /// <summary>One row of the phrases characters say as they leave.</summary>
    public class PersonPhrase
    {
        public string phrase_text;
    }

    /// <summary>One row of the resources info table: the texts of a storage resource.</summary>
    public class ResourceInfo
    {
        public PlayerProfile.ResourceType resourceId;
        public string resourceNameLocId;
        public string resourceDescriptiontLocId;
    }

    /// <summary>One row of the promo purchases table: a time-limited discount of a bank item.</summary>
    public class PromoPurchases
    {
        public int id;
        /// <summary>The player level at which the promo is offered.</summary>
        public int startLevel;
        public string oldPriceId;
        public string newPriceId;
        public string header;
        public string description;
        public int discount;
        public System.TimeSpan duration;
    }
}
