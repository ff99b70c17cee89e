/*
 * Save component "Rooms". It maps each room type to its room data under the JSON key "roomsData".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("Rooms")]
    public class RoomsSaveModel : IComponentSave
    {
        [JsonProperty("roomsData")]
        public Dictionary<RoomType, RoomData> Rooms { get; set; }
    }
}
