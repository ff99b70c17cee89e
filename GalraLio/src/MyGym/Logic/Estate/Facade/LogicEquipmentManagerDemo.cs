/*
 * Tracks which piece of estate equipment is selected, allowing only equipment whose state is
 * BrokenHelpRequested to be selected, and sends help offers over the network.
 * SelectEquipmentRequest reads the inherited equipments map and the selectedEquipmentId_ field,
 * then announces changes through static selection and reselection events so listeners can update.
 * ProvideHelp calls the injected network controller and then refreshes the injected messaging.
 */
namespace GalraLio.MyGym.Logic.Estate.Facade
{
    using System.Threading.Tasks;
    using GalraLio.MyGym.Core;
    using GalraLio.MyGym.Core.EventSystem;
    using GalraLio.MyGym.Core.Network;
    using GalraLio.MyGym.Data.Estate;
    using GalraLio.MyGym.Logic.Estate.Events;
    using GalraLio.MyGym.Network.Messages;
    using UnityEngine;
    using UnityEngine.Assertions;

    [AddComponentMenu("Kingdom/Logic/Estate/Facade/Logic Equipment Manager Demo")]
    [DisallowMultipleComponent]
    public class LogicEquipmentManagerDemo : LogicEquipmentManagerBase
    {
        /// <summary>
        /// Id of the currently selected equipment; EquipmentData.InvalidId means nothing is
        /// selected.
        /// </summary>
        protected int selectedEquipmentId_ = EquipmentData.InvalidId;

        public LogicEquipmentManagerDemo()
        {
        }

        [Inject]
        public INetworkController NetworkController { get; set; }

        [Inject]
        public Messaging Messaging { get; set; }

        public override bool SelectEquipmentRequest(int id)
        {
            Debug.Log("SelectEquipment request");
            // The previous selection is resolved first so that it can be sent a deselection event
            // whichever branch runs.
            int prevSelectedEquipment = selectedEquipmentId_;
            Equipment selectedEquipment = null;
            Equipment helpReqEquipment = null;
            if (prevSelectedEquipment != EquipmentData.InvalidId)
            {
                equipments.TryGetValue(prevSelectedEquipment, out selectedEquipment);
            }

            if (id != selectedEquipmentId_)
            {
                // Passing InvalidId clears the selection and still returns true; only the
                // deselection event for the previous equipment is sent.
                if (id == EquipmentData.InvalidId)
                {
                    selectedEquipmentId_ = EquipmentData.InvalidId;
                }
                else if (equipments.TryGetValue(id, out helpReqEquipment)
                         && helpReqEquipment.state == EquipmentState.BrokenHelpRequested)
                {
                    selectedEquipmentId_ = id;
                }
                else
                {
                    // Ids that are unknown or not awaiting help also clear the selection, but
                    // return false.
                    selectedEquipmentId_ = EquipmentData.InvalidId;
                    if (selectedEquipment != null)
                    {
                        StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(selectedEquipment, false);
                    }

                    return false;
                }

                if (selectedEquipment != null)
                {
                    StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(selectedEquipment, false);
                }

                if (helpReqEquipment != null)
                {
                    Debug.Log("sending equip select event");
                    StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(helpReqEquipment, true);
                }

                return true;
            }
            else
            {
                // Requesting the id that is already selected raises a reselection event for it
                // instead of selection events.
                Debug.Log("Reselecting");
                StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Send(selectedEquipment);
                return true;
            }
        }

        public override async Task<bool> ProvideHelp(string friendId, int equipmentId)
        {
            var response = await NetworkController.ProvideHelpAsync(friendId, equipmentId);
            // Messages are refreshed after the awaited call, whatever its result.
            Messaging.RefreshMessages();

            return response.IsOk;
        }
    }
}
