using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Data.IAP
{
    /// <summary>
    /// One row of the in-app purchases table (keyed by the product id): the product's id in the
    /// store, its kind, whether it is sold, and the price (USD) shown before the store answers.
    /// </summary>
    public class IAPEntryData
    {
        public string id;
        public string marketId;
        public ProductType productType;
        public bool active;
        public decimal defaultCost;
    }
}
