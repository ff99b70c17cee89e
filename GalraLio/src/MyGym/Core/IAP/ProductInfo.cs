/*
 * Value type holding a product's id, type, purchasability and store metadata, as filled in by
 * GetProductInfo from live or fallback data.
 */
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    public struct ProductInfo
    {
        public ProductInfo(string id, ProductType type, bool availableToPurchase, ProductMetadata metaData)
        {
            this.id = id;
            this.type = type;
            this.availableToPurchase = availableToPurchase;
            this.metaData = metaData;
        }

        public string id;

        public ProductType type;

        public bool availableToPurchase;

        public ProductMetadata metaData;
    }
}
