/*
 * Carries the id of a broken piece of equipment. The message stays current only while that
 * equipment is found and in the BrokenHelpRequested state.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;

namespace GalraLio.MyGym.Network.Messages
{
    public class EquipmentBrokenMessage : Message
    {
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [JsonProperty("equipment_id")] public int EquipmentId { get; set; }

        public override bool IsOutdated
        {
            get
            {
                var equipment = EquipmentManager.FindEquipment(EquipmentId);
                // If the equipment is not found, the null-conditional yields null, which differs
                // from the state, so the message counts as outdated.
                return equipment?.state != EquipmentState.BrokenHelpRequested;
            }
        }
    }
}
