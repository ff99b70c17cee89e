/*
 * Tracks which piece of equipment is selected and turns selection requests into selection,
 * deselection and reselection events. Only equipment in the BrokenHelpRequested state, meaning it
 * is awaiting help, can be selected. It also sends help for a friend's equipment to the server and
 * refreshes messages afterwards.
 */
using System.Threading.Tasks;
using MyGym.Common;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Events;

using GalraLio.MyGym.Network.Messages;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
	public class EquipmentManagerDemo : EquipmentManagerBase
	{
		[Inject] public IServerApi ServerApi { get; set; }
		[Inject] public Messaging Messaging { get; set; }

		/// <summary>
		/// Holds the id of the selected equipment, or EquipmentData.InvalidId when nothing is
		/// selected; SelectEquipmentRequest is the only method here that changes it.
		/// </summary>
		protected int selectedEquipmentId_ = EquipmentData.InvalidId;

		public override bool SelectEquipmentRequest(int id)
        {
            Debug.Log("SelectEquipment request");
            var previousId = selectedEquipmentId_;
			Equipment previousEquipment = null;
			Equipment newEquipment = null;
            // The previous equipment is looked up before the selection changes so that it can be
            // sent a deselect event afterwards.
            if( previousId != EquipmentData.InvalidId )
                equipmentsAutoKey.TryGetValue(previousId, out previousEquipment);
			if (id != selectedEquipmentId_)
			{
				if (id == EquipmentData.InvalidId)
				{
					selectedEquipmentId_ = EquipmentData.InvalidId;
				}
				else
				{
					// An id that is not in equipmentsAutoKey, or equipment in any other state,
					// rejects the request and also clears the current selection.
					if (equipmentsAutoKey.TryGetValue(id, out newEquipment) == false || newEquipment.state != EquipmentState.BrokenHelpRequested)
					{
						selectedEquipmentId_ = EquipmentData.InvalidId;
                        if(previousEquipment != null)
    						StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(previousEquipment, false);

                        return false;
					}

					selectedEquipmentId_ = id;
				}

                if(previousEquipment != null)
				    StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(previousEquipment, false);

                // When id is InvalidId, newEquipment stays null, so clearing the selection sends
                // only the deselect event for the previous equipment.
                if(newEquipment != null)
                {
                    Debug.Log("sending equip select event");
				    StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(newEquipment, true);
                }

                return true;
			}
			else
			{
                Debug.Log("Reselecting");
				// Requesting the already selected id sends a reselection event with the stored
				// equipment, which is null when nothing is selected or the id is not in
				// equipmentsAutoKey.
				StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Send(previousEquipment);
                return true;
			}
        }

        public override async Task<bool> ProvideHelp(string friendId,int equipmentId)
        {
            ApiResponse<GenericResponseStatus> resp = await ServerApi.ProvideHelpAsync(friendId, equipmentId);
            // Messages are refreshed whether or not the server reported success.
            Messaging.RefreshMessages();

            return resp.IsOk;
        }
	}
}
