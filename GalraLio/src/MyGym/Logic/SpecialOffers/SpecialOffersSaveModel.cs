/*
 * Save component, stored under the SpecialOffers key, holding one record per offer with its full
 * info and state, produced and consumed by SpecialOffersProvider.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    [SaveComponent("SpecialOffers")]
    public class SpecialOffersSaveModel : IComponentSave
    {
        [JsonProperty("offers")]
        public List<SpecialOfferSaveData> Offers { get; set; }
    }
    
    public class SpecialOfferSaveData
    {
        [JsonProperty("info")]
        public SpecialOfferInfo OfferInfo { get; set; }
        
        [JsonProperty("state")]
        public SpecialOfferState State { get; set; }
    }
}
