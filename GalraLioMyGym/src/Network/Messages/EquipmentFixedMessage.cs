/*
 * Reports that a helper, identified by name, social id, network and a profile id, fixed a piece of
 * equipment. On arrival it subscribes to equipment state changes and hands itself to the equipment
 * manager. It asks the server to remove it once that equipment moves from BrokenHelpReceived to
 * Idle. It is outdated when the equipment is missing or in neither broken-help state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate.Facade;

namespace GalraLio.MyGym.Network.Messages
{
    public class EquipmentFixedMessage : Message
    {
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public EquipmentStateChanged EquipmentStateChanged { get; set; }
        [JsonProperty("equipment_id")] public int EquipmentId { get; set; }
        [JsonProperty("helper_name")] public string Name { get; set; }
        [JsonProperty("helper_social_id")] public string SocialId { get; set; }

        /// <summary>
        /// The network is read and written as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("helper_network")]
        public SocialNetworkType SocialNetworkType { get; set; }

        [JsonProperty("profile_id")] public string ProfileId { get; set; }

        public override bool IsOutdated
        {
            get
            {
                var equipment = EquipmentManager.FindEquipmentById(EquipmentId);
                // A missing equipment makes both comparisons true, so it is outdated.
                return equipment?.state != EquipmentState.BrokenHelpReceived &&
                       equipment?.state != EquipmentState.BrokenHelpRequested;
            }
        }

        public override void OnMessageArrived()
        {
            // The listener is added before the manager is told, so a state change dispatched
            // during OnEquipmentFixedByFriend is still seen.
            EquipmentStateChanged.AddListener(OnEquipmentStateChanged);
            EquipmentManager.OnEquipmentFixedByFriend(this);
        }

        private void OnEquipmentStateChanged(IEquipmentInfo equipmentInfo, EquipmentState oldState)
        {
            // Only the change from help received to idle (the confirmed fix) for this equipment ends
            // the message; other changes leave the listener in place.
            if (equipmentInfo.id == EquipmentId &&
                equipmentInfo.state == EquipmentState.Idle &&
                oldState == EquipmentState.BrokenHelpReceived)
            {
                EquipmentStateChanged.RemoveListener(OnEquipmentStateChanged);
                Remove();
            }
        }

        public override string ToString()
        {
            // ProfileId is not included in this text.
            return $"{nameof(EquipmentId)}: {EquipmentId}, {nameof(Name)}: {Name}, {nameof(SocialId)}: {SocialId}, {nameof(SocialNetworkType)}: {SocialNetworkType}";
        }
    }
}
