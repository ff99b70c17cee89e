/*
 * Base for shop items sold through the in-app store. Subclasses supply the store product id, the
 * granting and the rollback, while OnItemBought does nothing by default.
 */
using GalraLio.MyGym.Core.Analytics;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public abstract class InAppItem : ShopItem
    {
        public abstract string InAppId { get; }
        
        public abstract void GiveToPlayer(bool silently = true);

        public abstract void Rollback();

        [Inject]
        public IAnalytics Analytics { get; set; }

        public bool IsFree { get; set; }

        public virtual void OnItemBought(Product product) { }
    }
}
