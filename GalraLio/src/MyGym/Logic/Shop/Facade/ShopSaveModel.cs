using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Stored under the "Shopping" save key; the JSON property names below are the persisted
    /// format, so renaming them breaks old saves.
    /// </summary>
    [SaveComponent("Shopping")]
    public class ShopSaveModel : IComponentSave
    {
        [JsonProperty("purchasedPaints")]
        public List<int> PurchasedPaints { get; set; } = new List<int>();

        /// <summary>
        /// Split from purchasedPaints by RoomBlocksConverter (save version 21).
        /// </summary>
        [JsonProperty("purchasedFloors")]
        public List<int> PurchasedFloors { get; set; } = new List<int>();

        [JsonProperty("purchasedWalls")]
        public List<int> PurchasedWalls { get; set; } = new List<int>();
        
        [JsonProperty("newItems")]
        public List<NewItemType> NewItems { get; set; } = new List<NewItemType>();

        /// <summary>
        /// Keyed by the sport resource's storable id; values are remaining unlock times for sport
        /// resources.
        /// </summary>
        [JsonProperty("timersSportRes")]
        public Dictionary<string, TimerFloat> Timers { get; set; } = new Dictionary<string, TimerFloat>();
    }
}
