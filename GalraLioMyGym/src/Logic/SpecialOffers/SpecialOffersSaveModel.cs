/*
 * Save data for special offers: each entry stores the offer's full info and its state, so an offer
 * can be rebuilt from the save before table data is merged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Shop.Items;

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
