/*
 * Save component "InAppPurchases". Its purchase history list is written under "purchaseHistory"
 * and is null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("InAppPurchases")]
    public class PurchasesSaveModel : IComponentSave
    {
        [JsonProperty("purchaseHistory")]
        public List<PurchaseHistoryItem> PurchaseHistory { get; set; }
    }
}
