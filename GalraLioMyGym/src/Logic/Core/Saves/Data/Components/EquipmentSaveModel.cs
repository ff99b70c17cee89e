/*
 * Save component "Equipment". Its list of equipment entries is written under "equipmentData" and
 * is null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("Equipment")]
    public class EquipmentSaveModel : IComponentSave
    {
        [JsonProperty("equipmentData")]
        public List<EquipmentData> Equipments { get; set; }
    }
}
