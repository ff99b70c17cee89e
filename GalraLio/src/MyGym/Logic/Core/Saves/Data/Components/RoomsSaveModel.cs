/*
 * Stores room data in a dictionary keyed by string under the JSON key roomsData.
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
        public Dictionary<string, RoomData> Rooms { get; set; }
    }
}
