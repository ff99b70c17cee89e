/*
 * Save component registered under "Offers". Opt-in JSON serialization writes only offersHistory, a
 * list of OfferContentData that starts empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Data.Offers
{
	[SaveComponent("Offers"), JsonObject(MemberSerialization.OptIn)]
	public class OffersSaveModel : IComponentSave
	{
		[JsonProperty]
		public List<OfferContentData> offersHistory = new List<OfferContentData>();
	}
}
