/*
 * Storage save data tagged as the "Storage" save component: an amount per storable type and a
 * capacity index, both serialized by Json.NET.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	[SaveComponent("Storage")]
	public class StorageSaveModel : IComponentSave
	{
		[JsonProperty]
		public Dictionary<StorableType, int> resources = new Dictionary<StorableType, int>();

		[JsonProperty]
		public int capacityIdx = 0;
	}
}
