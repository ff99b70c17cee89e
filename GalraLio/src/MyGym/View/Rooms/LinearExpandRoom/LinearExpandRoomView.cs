using System;
using UnityEngine;
using GalraLio.MyGym.Data.Player;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Events;
using GalraLio.MyGym.View.Buttons;
using GalraLio.MyGym.View.Conductor;
using GalraLio.MyGym.View.Generic;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.View.Text;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.View.Rooms.LinearExpandRoom
{
	// Encapsulates functionality for a standard, straightforward room that contains parts that expand linearly in one 
	// direction.
	[AddComponentMenu("Kingdom/View/Rooms/Linear Expand Room/Linear Expand Room View")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RoomConductor))]
    public class LinearExpandRoomView : RoomView
    {
		//
		//	Properties
		//

		// Returns the look at position of the room.
		public override Vector3 homeFocusPosition 
		{ 
			get 
			{ 
				// Looks for a direct child named "home_look"; without one the room's own position
				// is the focus.
				Transform lookPositionTransform = transform.Find(LinearExpandRoomView.homeLookObjectName);

				return lookPositionTransform == null ? transform.position 
					: lookPositionTransform.transform.position;
			}
		}

		//
		//	Methods
		//

		// Initializes this instance.
		protected void Awake() 
		{ 
			// Initialize data.
			base.Awake();

			// Cache any sub-classes.
			this.linearExpandToggles = GetComponentsInChildren<LinearExpandToggle>(true);
		}

		// Sets this room to the appropriate state.
		public override void SetActiveState(bool state)
		{
			// Set active state.
			base.SetActiveState(state);

			// Update references.
			UpdateExpandToggles();
			// Toggles are refreshed after the base call so they read the new isActivated value.
			UpdateActiveRoomToggles(isActivated);

			// Update expand overhead icon.
			if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
				expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;

			// Update expand pending overhead icon.
			if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
				expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
		}

		// Sets the size of the room to the specified size. Does not affect the room data. If animate is set to true, room should animate to
		// next size over time.
		public override void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate)
		{
			// Update overhead icons.
			UpdateExpandOverheadIconsPosition(expandLevel);

			// Update data.
			base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
			// Toggles are refreshed only after the base call, which is what updates expandLevel;
			// running them first would show the previous size.
			UpdateExpandToggles();
			UpdateActiveRoomToggles(isActivated);
		}

		// Transitions the camera to the room unlocked position.
		public override void TransitionToUnlockedRoom()
		{
			// Cache the next room transform.
			Transform nextRoomTransform = expandLevel <= 0 ? transform : expandLevel - 1 >= partRoots.Length ? null : partRoots[expandLevel - 1];

			// A null here means expandLevel points past the last part (level 5 with 4 parts), so
			// the camera falls back to the base unlock transition.
			if(nextRoomTransform != null)
			{
				// Cache the position that the camera should transition to.
				Transform cameraTransform = nextRoomTransform.Find(LinearExpandRoomView.unlockLookObjectName);

				// Transition camera to look at the cameraTransform position.
				if(cameraTransform != null)
				{
					// Returning here skips the base transition so the camera moves only once.
					TransitionCameraTo(cameraTransform.position, null);
					return;
				}
			}

			// If unable to transition to unlock position, transition as normal.
			base.TransitionToUnlockedRoom();
		}

		// Starts the process to expand the room by one block.
		public override void StartExpand()
		{
			// Expand, based on the current expand state.
			switch(expandAvailabilityState)
			{
				// Only these three states expand; any other availability state leaves the room
				// unchanged.
				case ExpandAvailabilityState.ExpandAvailable:
				case ExpandAvailabilityState.ExpandPending:
				case ExpandAvailabilityState.ExpandComplete:
					// Transition to the next part of the room.
					if(expandLevel == 0)
					{
						// At level 0 the room has not been entered yet, so the first step is
						// moving to it rather than unlocking a part.
						StartTransitionToRoom();
					}
					else
					{
						// Past level 0, expansion is an unlock request for the next part.
						RequestUnlock();
					}

					break;
			}
		}

		// Updates the position of the expand overhead icons.
		private void UpdateExpandOverheadIconsPosition(int expandLevel)
		{
			// Verify icons are ready to adjust position.
			if((expandOverheadIcon != null && expandOverheadIcon.instance != null) 
				|| (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null))
			{
				// Get the correct room transform.
				Transform icon = expandLevel <= 0 ? transform : expandLevel - 1 >= partRoots.Length ? null : partRoots[expandLevel - 1];

				// Verify room is correct.
				if(icon != null)
				{
					// Find icon attachment point.
					Transform attachmentPoint = icon.Find(RoomView.iconAttachmentObjectName);

					// Verify attachment point is located.
					if(attachmentPoint != null)
					{
						// Position icon as appropriate.
						if(expandOverheadIcon != null && expandOverheadIcon.icon != null)
						{
							// A new provider replaces the old one on every resize, so the icon
							// follows the attachment point of the current part rather than the
							// previous one.
							expandOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(attachmentPoint, true);
							// Icons stay visible while the room is inactive only at level 0, when
							// the base room itself still needs expanding.
							expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;						
						}

						if(expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
						{
							expandPendingOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(attachmentPoint, true);
							expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;							
						}

						// When complete, return.
						return;
					}
				}

				// Verify icon is available.
				if(expandOverheadIcon != null && expandOverheadIcon.icon != null && expandOverheadIcon.icon.worldPositionProvider != null)
				{
					// Attachment point was not found, disable the icon.
					expandOverheadIcon.icon.worldPositionProvider.enabled = false;
				}

				// Verify pending icon is available.
				if(expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null && expandPendingOverheadIcon.icon.worldPositionProvider != null)
				{
					// Disable pending icon.
					expandPendingOverheadIcon.icon.worldPositionProvider.enabled = false;
				}
			}
		}

		// Updates the expand toggles to the correct position.
		private void UpdateExpandToggles()
		{
			// Verify there are expand toggles.
			if(linearExpandToggles != null)
			{
				// Update all toggles to the correct state.
				foreach(LinearExpandToggle linearExpandToggle in linearExpandToggles)
				{
					// Every toggle receives the same level and active state and decides its own
					// visibility, so the order of parts in the array does not matter.
					linearExpandToggle.SetToggleState(expandLevel, isActivated, expandToggleInactivePolicyName, expandTogglesMaterialsReplacementPolicy);
				}
			}
		}

		//
		//	Variables
		//

		// Look position transform name.
		private static readonly string unlockLookObjectName = "unlock_look";
		/// <summary>
		/// These child names must match the scene hierarchy exactly, because Transform.Find matches
		/// on name.
		/// </summary>
		private static readonly string homeLookObjectName = "home_look";

		// Parts of the room.
		[SerializeField]
		[Header("Room parts settings")]
		protected Transform[] partRoots;      
		
		// Materials for expand toggles.
		[SerializeField]
		protected MaterialsReplacementPolicy expandTogglesMaterialsReplacementPolicy;

		// Policy name for expand toggles inactive state.
		[SerializeField]
		protected string expandToggleInactivePolicyName;

		// Array of component instances.
		private LinearExpandToggle[] linearExpandToggles;
	}
}
