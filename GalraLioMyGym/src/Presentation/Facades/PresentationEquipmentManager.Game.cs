/*
 * Drives equipment interaction in the club view. Taps on equipment actors and on the floor become
 * selection requests to the logic layer, and a press-and-hold coroutine turns a long press into
 * edit mode, in which the edited actor is dragged cell by cell over the room grid. SetEditMode is
 * the central switch: it records the edited actor and swaps pointer handlers, raycast masks, the
 * drag threshold, grid colour, HUD mode and the shared placement icon, then restores all of them
 * when given null. Preview mode for new or locked equipment reuses that path through
 * pendingEquipment and a one-shot callback that receives the chosen placement or null. Overhead
 * icons and HUD panels are rebuilt from each actor's equipment state, and the handlers subscribed
 * in Awake and Start are removed again in OnDestroy.
 */
#region Using Clauses

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Components;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = GalraLio.Debug;
#endregion

namespace GalraLio.MyGym.Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Game")]
	public class PresentationEquipmentManagerGame : PresentationEquipmentManagerBase
	{
		#region Variable Declarations

		[Header("Equipment editing")]
		public LayerMask equipmentEditingRaycastMask;
		/// <summary>
		/// Put on the pressing raycaster when a placement drag starts, so pointer hits during the
		/// drag are limited to these layers.
		/// </summary>
		public LayerMask equipmentMovementRaycastMask;
		/// <summary>
		/// A drag step is skipped while any hovered object sits on one of these layers, tested as
		/// (1 &lt;&lt; layer) &amp; mask.
		/// </summary>
		public LayerMask ignoreMovementOverLayers;
		/// <summary>
		/// Resolved to equipmentMovementLayerIdx in Awake; a null or empty name leaves the index at
		/// -1.
		/// </summary>
		public string equipmentMovementLayerName;
		/// <summary>
		/// Instantiated once in Awake and kept inactive under this transform until something shows
		/// it.
		/// </summary>
		public EquipmentMovementMarker movementMarkerPrefab;
		
		[Header("Grid settings")]
		public Color gridHiddenColor;
		public Color gridActiveColor;
		public float gridAnimationTime;
		
		[Tooltip("Time to prepare to editing equipment when pressing on it (show grid and spinner), in seconds.")]
		public float startPrepareEditTime = 0.8f;
		/// <summary>
		/// The two delays add up: with the defaults 0.8 + 0.8, edit mode is requested 1.6 seconds
		/// after pointer down, unless the press is cancelled first.
		/// </summary>
		[Tooltip("Time to start editing equipment when pressing on it, in seconds from 'Start Prepare Edit Time'.")]
		public float startEditTime = 0.8f;

		/// <summary>
		/// Pixel drag threshold put on the EventSystem while edit mode is active; the previous
		/// value is saved in standardDragThreshold.
		/// </summary>
		public int editModeDragThreshold = 5;

		[Header("Overhead UI")]
		public OverheadIconInstanceHolderTransform spinningWheelOverheadIcon = new OverheadIconInstanceHolderTransform();
		/// <summary>
		/// One placement icon shared by all edited actors; SetEditMode rebinds its cancel, confirm,
		/// rotate and sell listeners to each new candidate.
		/// </summary>
		public EquipmentPlacementIcon.Holder equipmentPlacementIcon = new EquipmentPlacementIcon.Holder();

		[Header("Upgrades")]
		public GameObjectsList previewPrefabsList;

		/// <summary>
		/// Stays -1 when no layer name is set or the name is unknown to Unity.
		/// </summary>
		protected int equipmentMovementLayerIdx = -1;

		/// <summary>
		/// -1 means nothing is saved. A positive value means the EventSystem threshold is currently
		/// overridden and must be restored, which SetEditMode and OnDestroy do.
		/// </summary>
		protected int standardDragThreshold = -1;

		/// <summary>
		/// Actor shown in buy or unlock preview. While it is set, selection requests are ignored. A
		/// new item carries InvalidId and is destroyed when the preview ends.
		/// </summary>
		protected IEquipmentActor pendingEquipment;
		/// <summary>
		/// Called once with the confirmed placement or with null; each handler clears the field
		/// before invoking it.
		/// </summary>
		protected System.Action<EquipmentPlacement?> onEquipmentPreviewComplete;

		/// <summary>
		/// Non-null while a long press is pending. This blocks further long presses and selection
		/// requests until the job ends or is cancelled.
		/// </summary>
		protected IEnumerator editPreparationCoroutine = null;

		/// <summary>
		/// Actor currently in edit mode, or null outside edit mode.
		/// </summary>
		protected IEquipmentActor editingEquipment;
		/// <summary>
		/// True from a placement pointer down until the matching pointer up.
		/// </summary>
		protected bool movingEquipment = false;
		/// <summary>
		/// Offset from the press hit point to the actor's position. It is subtracted from every
		/// drag hit, so the actor keeps the point where it was grabbed instead of jumping its
		/// origin to the pointer.
		/// </summary>
		protected Vector3 editingStartDelta;
		/// <summary>
		/// Raycaster mask saved when edit mode starts and restored when it ends.
		/// </summary>
		protected LayerMask originalRaycasterMask;
		/// <summary>
		/// Actor layer saved at drag start and written back at drag end.
		/// </summary>
		protected int editingEquipmentOriginalLayer;
		
		protected EquipmentMovementMarker movementMarkerInstance;
		#endregion

		#region Properties
		[Inject] public BackButtonClicked				BackButtonClicked { get; set; }
		[Inject] public EquipmentSelected				EquipmentSelected { get; set; }
		[Inject] public EquipmentDeselected				EquipmentDeselected { get; set; }
		[Inject] public AvatarLoader					AvatarLoader { get; set; }
		[Inject] public ILogicPlayerProfile				PlayerProfile { get; set; }
		[Inject] public IResourcesProvider				ResourcesProvider { get; set; }
		[Inject] public IWallet							Wallet { get; set; }
		[Inject] public ITutorialStateProvider			TutorialStateProvider { get; set; }

		/// <summary>
		/// Returns the marker created in Awake, or null when no prefab is assigned.
		/// </summary>
		public override EquipmentMovementMarker movementMarker
		{
			get { return movementMarkerInstance; }
		}
		
		public override int editingEquipmentId
		{
			get
			{
				// Falls back to InvalidId outside edit mode.
				return editingEquipment != null ? editingEquipment.id : GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId;
			}
		}

		#endregion
		
		#region MonoBehaviour Methods

		protected override void Awake()
		{
			// Base setup runs first, because actors and providers used below come from the base
			// class.
			base.Awake();

			// Setup equipment movement marker.
			if (equipmentMovementLayerName != null && equipmentMovementLayerName != string.Empty)
				equipmentMovementLayerIdx = LayerMask.NameToLayer(equipmentMovementLayerName);
			// LayerMask.NameToLayer returns -1 for an unknown name. The marker is parented with
			// worldPositionStays false, so its prefab-local transform is kept under this object.
			if (movementMarkerPrefab != null)
			{
				movementMarkerInstance = Instantiate(movementMarkerPrefab);
				movementMarkerInstance.gameObject.SetActive(false);
				movementMarkerInstance.transform.SetParent(transform, false);
			}

			// Init callbacks.
			if (clubInteractionProvider != null)
			{
				// Any tap on the floor clears the current selection.
				clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
			}
			// The base class raises these events; the HUD handlers below turn them into panels and
			// signals.
			this.onEquipmentSelected += this.OnEquipmentSelected_HUDUpdate;
			this.onEquipmentDeselected += this.OnEquipmentDeselected_HUDUpdate;
		}

		protected override void Start()
		{
			base.Start();

			// The three exercise buttons map to tiers 0, 1 and 2 through the small wrapper methods
			// below.
			gui.hud.exerciseSelectorPanel.exercise1SelectHandler += this.OnExerciseSelectorClick0;
			gui.hud.exerciseSelectorPanel.exercise2SelectHandler += this.OnExerciseSelectorClick1;
			gui.hud.exerciseSelectorPanel.exercise3SelectHandler += this.OnExerciseSelectorClick2;
			gui.hud.exerciseSelectorPanel.upgradeButtonHandler += this.OnExerciseSelectorUpgradeEquipmentClick;
			
			gui.upgradeEquipment.upgradeButtonHandler += this.OnUpgradeEquipmentClick;
			
			// Both panels start hidden and only appear on selection of a matching equipment state.
			gui.hud.skipPanel.Hide();
			gui.hud.exerciseSelectorPanel.Hide();
			
			// Without a CameraController on the main camera, camera pans and pinches do not cancel
			// a pending long press.
			cameraController = Camera.main.GetComponent<CameraController>();
			if (cameraController != null)
			{
				cameraController.OnCameraMoveEvent += OnCameraMove;
				cameraController.onCameraDualTouchEvent += OnCameraDualTouch;
			}

			// Init spinning icon.
			spinningWheelOverheadIcon.Instantiate(this);
			// Both overhead icons are created once here and reused; PrepareToEditJob and
			// SetEditMode only move and toggle them.
			equipmentPlacementIcon.Instantiate(this);
			
			gui.windows.OnWindowOpened_Callback += OnWindowOpened;
			playerProfileInteractionProvider.onLevelUp += OnLevelUp;

			// TV icons depend on ad availability and enablement, so each of these events rebuilds
			// them.
			Advertisements.instance.onRewardedVideoWatched += UpdateOverheadUIForTV;
			Advertisements.instance.onRewardedVideoAvailable += UpdateOverheadUIForTV;

			Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateOverheadUIForTV;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			// onHide listeners are dropped and the panels hidden, so nothing on the HUD still
			// refers to this object.
			gui.hud.skipPanel.onHide.RemoveAllListeners();
			gui.hud.skipPanel.Hide();

			gui.hud.exerciseSelectorPanel.onHide.RemoveAllListeners();
			gui.hud.exerciseSelectorPanel.Hide();

			// Each source is null-checked because it may already be destroyed during scene
			// teardown.
			if (Advertisements.instance != null)
			{
				Advertisements.instance.onRewardedVideoWatched -= UpdateOverheadUIForTV;
				Advertisements.instance.onRewardedVideoAvailable -= UpdateOverheadUIForTV;
				Advertisements.instance.UpdateAdverticementEnabled_Callback -= UpdateOverheadUIForTV;
			}
			
			if (gui.windows != null)
			{
                gui.windows.OnWindowOpened_Callback -= OnWindowOpened;
            }
			
			if (playerProfileInteractionProvider != null)
			{
				playerProfileInteractionProvider.onLevelUp -= OnLevelUp;
			}
			
			if (Camera.main != null)
			{
				// Camera.main is looked up again because the cached controller may belong to a
				// camera that is already gone.
				cameraController = Camera.main.GetComponent<CameraController>();
				if (cameraController != null)
				{
					cameraController.OnCameraMoveEvent -= OnCameraMove;
					cameraController.onCameraDualTouchEvent -= OnCameraDualTouch;
				}
			}
			
			onEquipmentSelected -= this.OnEquipmentSelected_HUDUpdate;
			onEquipmentDeselected -= this.OnEquipmentDeselected_HUDUpdate;
			
			if (gui != null)
			{
				if (gui.upgradeEquipment != null)
				{
					gui.upgradeEquipment.upgradeButtonHandler -= this.OnUpgradeEquipmentClick;
				}
				
				if (gui.hud != null)
				{
					gui.hud.exerciseSelectorPanel.exercise1SelectHandler -= this.OnExerciseSelectorClick0;
					gui.hud.exerciseSelectorPanel.exercise2SelectHandler -= this.OnExerciseSelectorClick1;
					gui.hud.exerciseSelectorPanel.exercise3SelectHandler -= this.OnExerciseSelectorClick2;
					gui.hud.exerciseSelectorPanel.upgradeButtonHandler -= this.OnExerciseSelectorUpgradeEquipmentClick;
				}
			}
			
			if (clubInteractionProvider != null)
			{
				clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
			}
			
			// Restores the EventSystem drag threshold if the object is destroyed while edit mode
			// is still active.
			if (standardDragThreshold > 0 && EventSystem.current != null)
			{
				EventSystem.current.pixelDragThreshold = standardDragThreshold;
				standardDragThreshold = -1;
			}
		}
		
		#endregion

		#region Destroy Equipment

		/// <summary>
		/// Clears the selection reference for non-static equipment before the base class removes
		/// the actor, so selectedActor never points at a destroyed actor.
		/// </summary>
		public override void DestroyEquipmentRequest(int id)
		{
			IEquipmentActor equipmentActor;
			if (actors.TryGetValue(id, out equipmentActor))
			{
				if (!equipmentActor.equipmentInfo.isStatic)
				{
					if (selectedActor == equipmentActor)
						selectedActor = null;
				}
			}

            base.DestroyEquipmentRequest(id);
        }

        #endregion

        #region Equipment Preview

        /// <summary>
        /// Two paths feed edit mode with canSellOrStore false. A new item (InvalidId) is
        /// instantiated from its prefab and placed on the first free space found in its room. A
        /// locked existing item is looked up among the live actors. Each path returns true only
        /// after preview mode has started.
        /// </summary>
        public override bool EquipmentStartPreviewModeRequest(IEquipmentInfo equipmentInfo, System.Action<EquipmentPlacement?> onPreviewComplete)
        {
			// InvalidId marks an item that has not been bought yet and so has no actor.
			if (equipmentInfo.id == EquipmentData.InvalidId)
			{
				// New, not yet bought equipment.
				GameObject equipmentPrefab = FindPrefab(equipmentInfo);
				if (equipmentPrefab != null)
				{
					// Create instance.
					GameObject instance = Instantiate(equipmentPrefab);
					if (instance != null)
					{
						IEquipmentActor equipmentActor = instance.GetComponent<IEquipmentActor>();
						if (equipmentActor != null)
						{
							// The actor is initialised with InvalidId;
							// EquipmentEndPreviewModeRequest later relies on this to tell it apart
							// from owned equipment.
							IRoomView roomView = clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());
							instance.name = string.Format(nameFormatString, EquipmentData.InvalidId, equipmentInfo.estateType.locNameId.Trim(nameTrimChars));
							equipmentActor.Init(this, EquipmentData.InvalidId, equipmentInfo, roomView.RoomConductor, roomView.ActorsDisplayMode, null, null, actorSettings);
						
							// Find free space for new equipment in the club.
							EquipmentPlacement placement = roomView.FindFreeSpaceForEquipment(equipmentActor, FindPlacementOptions.None);
							// With no free cell in the room, the temporary actor is destroyed and
							// a dialog is shown instead of starting a preview.
							if (placement.Position.IsValid)
							{
								equipmentActor.SetPlacement(placement);
								// pendingEquipment must be set before SetEditMode, because
								// SetEditMode picks the New placement icon mode only when
								// pendingEquipment is non-null.
								pendingEquipment = equipmentActor;
								SetEditMode(equipmentActor, false);
								onEquipmentPreviewComplete = onPreviewComplete;
							}
							else
							{
								equipmentActor.Destroy();
								gui.confirmWnd.OnCustom(Loc.Get("EquipmentPlacementNoFreeSpaceHeader"), Loc.Get("EquipmentPlacementNoFreeSpaceMessage"));
								return false;
							}

							return true;
						}
					}
				}
				else
				{
					Debug.LogWarningFormat("Unsupported equipment type '{0}'.", equipmentInfo.estateType.itemType);
					return false;
				}
			}
			else
			{
				// Existing, but locked equipment.
				IEquipmentActor equipmentActor;
				if (actors.TryGetValue(equipmentInfo.id, out equipmentActor))
				{
					pendingEquipment = equipmentActor;
					SetEditMode(equipmentActor, false);
					onEquipmentPreviewComplete = onPreviewComplete;
					return true;
				}
				else
				{
					Debug.LogWarningFormat("Cannot find existing equipment actor to unlock '{0}'.", equipmentInfo.id);
					return false;
				}
			}

			// Reached when the instance is null or has no IEquipmentActor component.
			return false;
        }

        /// <summary>
        /// Leaves edit mode first, while pendingEquipment is still set, so SetEditMode can strip
        /// the placement icon and reset its handlers. Only then is an unbought actor (InvalidId)
        /// destroyed; an existing locked actor stays in the scene.
        /// </summary>
        public override void EquipmentEndPreviewModeRequest()
		{
			if (pendingEquipment != null)
			{
				SetEditMode(null, false);
                
                if (pendingEquipment.id == EquipmentData.InvalidId)
				{
					pendingEquipment.Destroy();
				}

				pendingEquipment = editingEquipment = null;
			}

			// Cleared even when no preview was active, so a stale callback can never fire later.
			onEquipmentPreviewComplete = null;
		}
		#endregion

		#region Event Handling

		/// <summary>
		/// An invalid or unknown id leaves equipmentActor null, and SetEditMode(null, ...) then
		/// leaves edit mode.
		/// </summary>
		internal void OnSetEditModeEvent(int id, bool canSellOrStore)
		{
			IEquipmentActor equipmentActor = null;
			if (id != EquipmentData.InvalidId && actors.TryGetValue(id, out equipmentActor))
			{
			}
			SetEditMode(equipmentActor, canSellOrStore);
		}

		internal void OnEquipmentAssemblyCompleteEvent(int id, bool skipped)
		{
			IEquipmentActor equipmentActor;
			if (actors.TryGetValue(id, out equipmentActor))
			{
				// ExecuteEvents sends the call to every IEquipmentActorEvents component on the
				// actor's GameObject.
				ExecuteEvents.Execute<IEquipmentActorEvents>(equipmentActor.gameObject, null,
					(target, eventData) => target.OnAssemblyComplete());

				if (skipped)
				{
					// Уберем пометку выбранности и снова выделим.
					logic.SelectEquipmentRequest(EquipmentData.InvalidId);
					logic.ConfirmAssemblyCompleteRequest(id);
					if (equipmentActor.selectable)
						logic.SelectEquipmentRequest(id);
				}
			}
		}

		internal void OnEquipmentAssemblyCompleteConfirmedEvent(int id)
		{
			IEquipmentActor equipmentActor;
			if (actors.TryGetValue(id, out equipmentActor))
			{
				// Same component broadcast as above, for the confirmed stage.
				ExecuteEvents.Execute<IEquipmentActorEvents>(equipmentActor.gameObject, null,
					(target, eventData) => target.OnAssemblyCompleteConfirmed());
			}
		}

		internal void OnEquipmentStartRepairEvent(int id)
		{
			IEquipmentActor equipmentActor;
			if (actors.TryGetValue(id, out equipmentActor))
			{
				// true requests the animated skip button for repairs.
				ShowSkipPanel(equipmentActor.equipmentInfo, Loc.Get("idRepair"), true);
			}
		}
		#endregion

		#region Common Processing Methods
		/// <summary>
		/// Delegates to the shared routine, which may also ignore the request; see
		/// ProcessEquipmentSelectionRequest.
		/// </summary>
		public override void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected)
		{
			ProcessEquipmentSelectionRequest(equipmentId, allowDeselectionIfSelected);
		}

		public override void DeselectEquipmentRequest()
		{
			logic.SelectEquipmentRequest(EquipmentData.InvalidId);
		}

		/// <summary>
		/// Deselects only if this exact id is selected, so a different selection is left alone.
		/// </summary>
		public override void DeselectEquipmentIfSelectedRequest(int equipmentId)
		{
			int selectedId = logic.selectedEquipmentId;
			if (selectedId != EquipmentData.InvalidId && selectedId == equipmentId)
			{
				logic.SelectEquipmentRequest(EquipmentData.InvalidId);
			}
		}
		#endregion

		#region PUBLIC Callbacks
		private void OnFloorPointerClick(PointerEventData eventData, RoomType roomName)
		{
			if (logic != null)
			{
				logic.SelectEquipmentRequest(EquipmentData.InvalidId);
			}
		}
		#endregion

		#region Overhead UI Callbacks

		/// <summary>
		/// Each overhead handler forwards the actor id captured when its icon was built in
		/// UpdateOverheadUI.
		/// </summary>
		private void OnOverheadUIClickConfirmAssembly(int actorId)
		{
			logic.ConfirmAssemblyCompleteRequest(actorId);
		}

		private void OnOverheadUIClickBroken(int actorId)
		{
			ProcessEquipmentSelectionRequest(actorId);
		}

		private void OnOverheadUIClickHelpReceived(int actorId)
		{
			logic.ConfirmEquipmentFixing(actorId);
		}

		private void OnOverheadUIClickLocked(int actorId)
		{
			logic.UnlockEquipmentRequest(actorId);
		}

		/// <summary>
		/// Below the TV box minimum level the tap does nothing. Otherwise a rewarded video is
		/// shown; a successful watch with a reward credits tvBoxSetting.Reward in bucks, and the TV
		/// icons are refreshed in either case.
		/// </summary>
		private void OnOverheadUIClickWatchVideoAd(int actorId)
		{
			TvBox tvBoxSetting = DataTables.instance.RewardedVideosPlacements.TvBox;

			if (PlayerProfile.level < tvBoxSetting.MinLevel)
				return;

			AdsInteractionProvider.ShowRewardedVideo(
				(result, reward) =>
				{
					if (result && reward != null)
					{
						AdsInteractionProvider.ConfirmAdReward(new Cost(Cost.CostType.BucksOnly, tvBoxSetting.Reward, 0));
					}

					UpdateOverheadUIForTV();
				},
				tvBoxSetting.PlacementStr);
		}
		
		#endregion
		
		#region Edited Equipment Callbacks

		/// <summary>
		/// In preview the callback receives null, meaning cancelled. For owned equipment the actor
		/// snaps back to its stored placement and the logic layer is asked to end editing.
		/// </summary>
		private void OnOverheadIconEditEquipmentCancel(int actorId)
		{
			if (editingEquipment != null)
			{
				if (pendingEquipment != null)
				{
					System.Action<EquipmentPlacement?> callback = onEquipmentPreviewComplete;
					onEquipmentPreviewComplete = null;
					// Edit mode is left before the callback runs, so the callback sees the view
					// outside edit mode.
					SetEditMode(null, false);
					callback?.Invoke(null);
				}
				else
				{
					editingEquipment.ResetPlacement();
					FinishEditMode();
				}
			}
		}

        private void OnOverheadIconEditEquipmentRotate(int actorId)
        {
			if (editingEquipment != null)
			{
				// Wall-mounted equipment cannot be rotated. Otherwise the heading advances by one
				// and the position is realigned to the grid using the size and shift rotated to
				// that heading. Confirm is enabled only when the new placement is valid.
				if (!editingEquipment.wallMounted)
				{
					int newHeading = editingEquipment.placement.Heading + 1;
					EquipmentPlacement newPlacement = new EquipmentPlacement(
						editingEquipment.roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(
							editingEquipment.localPosition,
							editingEquipment.size.GetOrientedSize(newHeading),
							EquipmentPlacement.GetShiftRotated(editingEquipment.shift, newHeading)),
						newHeading);

					editingEquipment.SetPlacement(newPlacement);
					equipmentPlacementIcon.instance.confirmActive = editingEquipment.placementState.IsValid;
				}
			}
        }

		/// <summary>
		/// In preview the callback gets the current placement if valid, else an empty nullable.
		/// Owned equipment instead asks the logic layer to end editing with its current placement.
		/// </summary>
		private void OnOverheadIconEditEquipmentConfirm(int actorId)
		{
			if (editingEquipment != null)
			{
				if (pendingEquipment != null)
				{
					System.Action<EquipmentPlacement?> callback = onEquipmentPreviewComplete;
					onEquipmentPreviewComplete = null;
					bool valid = pendingEquipment.placementState.IsValid;
					SetEditMode(null, false);
					callback?.Invoke(pendingEquipment.placementState.IsValid ? pendingEquipment.placement : new EquipmentPlacement?());
				}
				else
				{
					FinishEditMode();
				}
			}
		}

		private void OnOverheadIconEditEquipmentSell(int actorId)
		{
			if (editingEquipment != null)
			{
				// A null price means the logic layer offers no sale for this equipment, and the
				// button then does nothing.
				ICurrency sellPrice = logic.GetSellPrice(logic.editingEquipmentId);
				if (sellPrice != null)
				{
					gui.confirmWnd.OnSellConfirm(sellPrice, 
						GalraLio.MyGym.Data.Loc.Get("ConfirmSellEquipmentHeader"),
						GalraLio.MyGym.Data.Loc.Get("ConfirmSellEquipmentMessage"));

					gui.confirmWnd.OnConfirm = OnSellConfirm;
					// Cancelling the sale dialog also ends edit mode, not only the dialog.
					gui.confirmWnd.OnCancel = () =>
					{
						gui.confirmWnd.Hide();
						FinishEditMode(); // Cancel.
					};
				}
			}
		}
		
		#endregion

		#region Exercise Selector Window

		/// <summary>
		/// Combines the selected equipment with the selected character and the chosen tier (0 to
		/// 2), then reports the click to InteractionHub.
		/// </summary>
		private void OnExerciseSelectorClick(int tier)
		{
			if (selectedActor != null)
			{
				logic.UseEquipmentRequest(selectedActor.id, characterInteractionProvider.selectedCharacterId, tier);

				InteractionHub.ReceiveEvent(new ExerciseSelectorClickInteractionEvent
					{
						View = selectedActor,
						Tier = tier
					});
			}
		}

		private void OnExerciseSelectorClick0()
		{
			OnExerciseSelectorClick(0);
		}
		
		private void OnExerciseSelectorClick1()
		{
			OnExerciseSelectorClick(1);
		}
		
		private void OnExerciseSelectorClick2()
		{
			OnExerciseSelectorClick(2);
		}
		
		#endregion

		#region Equipment Callbacks
		private void OnEquipmentClick(int actorId, PointerEventData eventData)
		{
			ProcessEquipmentSelectionRequest(actorId);
		}

		/// <summary>
		/// A long press starts only when none is pending, nothing is being edited, the logic layer
		/// reports the equipment as editable and exactly one touch is down. Multi-touch is left to
		/// the camera.
		/// </summary>
		private void OnEquipmentPointerDown(int actorId, PointerEventData eventData)
		{
			Debug.Log("equipment pointer down!");
			if (editPreparationCoroutine == null && editingEquipment == null)
			{
				IEquipmentActor equipmentActor;
				if (actors.TryGetValue(actorId, out equipmentActor))
				{
					if (logic.IsEditableEquipment(equipmentActor.id) && TouchHelper.GetTouchesCount() == 1)
					{
						editPreparationCoroutine = PrepareToEditJob(equipmentActor.id, eventData);
						StartCoroutine(editPreparationCoroutine);

					}
				}
			}
		}

		private void OnEquipmentPointerUp(int actorId, PointerEventData eventData)
		{
			// Releasing over the actor before the delays elapse aborts the pending edit.
			CancelEditPreparation(); 
		}
        #endregion

        /// <summary>
        /// Releasing the mouse anywhere also cancels, which covers releases outside the actor where
        /// pointerUp would not reach it.
        /// </summary>
        private void Update()
        {
	        if (Input.GetKeyUp (KeyCode.Mouse0)) 
	        {
		        CancelEditPreparation();
	        }
        }

        #region Overhead UI Processing
        /// <summary>
        /// Rebuilds the actor's overhead icon from its state. TV equipment shows a video-ad icon
        /// when the level and ad availability allow it. Other equipment gets one icon per state:
        /// assembly complete, broken, help requested or help received. The method is async void, so
        /// the avatar for help-received icons arrives after the method has already returned.
        /// </summary>
        protected override async void UpdateOverheadUI(IEquipmentActor actor)
		{
			IEquipmentInfo data = actor.equipmentInfo;
			int actorId = actor.id;
			
			// Outside edit mode the old icon is always removed first; in edit mode the placement
			// icon is kept unless a state below replaces it.
			if (!logic.isInEditMode)
			{
				actor.RemoveOverheadUIIcon();
			}

			if (data.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.AdvertisingTV)
			{
				TvBox tvBoxSetting = DataTables.instance.RewardedVideosPlacements.TvBox;
				if (PlayerProfile.level >= tvBoxSetting.MinLevel && AdsInteractionProvider.IsRewardedVideoAvailable(tvBoxSetting.PlacementStr))
				{
					OverheadIconInstanceHolder<SingleActionIcon> equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
					var overheadUIData = new OverheadUIDataEquipment()
					{
						state = OverheadUIDataEquipment.State.VideoAd
					};
					overheadUIData.ApplyData(equipmentOverheadIcon.instance);

					equipmentOverheadIcon.instance.onClick.AddListener(() => OnOverheadUIClickWatchVideoAd(actorId));
					actor.SetOverheadUIIcon(equipmentOverheadIcon, true);
				}
				else
				{
					actor.RemoveOverheadUIIcon();
				}
			}
			else
			{
				// States not listed here, and Locked, add no icon.
				switch (data.state)
				{
					case EquipmentState.AssemblyComplete:
						OverheadIconInstanceHolder<SingleActionIcon> equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
							var overheadUIData = new OverheadUIDataEquipment()
							{
								state = OverheadUIDataEquipment.State.Complete
							};
						overheadUIData.ApplyData(equipmentOverheadIcon.instance);

						equipmentOverheadIcon.instance.onClick.AddListener(() => OnOverheadUIClickConfirmAssembly(actorId));
						actor.SetOverheadUIIcon(equipmentOverheadIcon, true);
						break;

					case EquipmentState.Broken:
						OverheadIconInstanceHolder<SingleActionIcon> brokenEquipmentIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
							var brokenOverheadUIData = new OverheadUIDataEquipment()
							{
								state = OverheadUIDataEquipment.State.Broken
							};
						brokenOverheadUIData.ApplyData(brokenEquipmentIcon.instance);;

						brokenEquipmentIcon.instance.onClick.AddListener(() => OnOverheadUIClickBroken(actorId));
						actor.SetOverheadUIIcon(brokenEquipmentIcon, true);
						break;

					case EquipmentState.BrokenHelpRequested:
						OverheadIconInstanceHolder<SingleActionIcon> helpRequestedIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
							var helpOverheadUIData = new OverheadUIDataEquipment()
							{
								state = OverheadUIDataEquipment.State.HelpRequested
							};
						helpOverheadUIData.ApplyData(helpRequestedIcon.instance);

						helpRequestedIcon.instance.onClick.AddListener(() => OnOverheadUIClickBroken(actorId));
						actor.SetOverheadUIIcon(helpRequestedIcon, true);
						break;

					case EquipmentState.BrokenHelpReceived:
						OverheadIconInstanceHolder<FixedEquipIcon> helpedIcon = new OverheadIconInstanceHolder<FixedEquipIcon>(fixedEquipIconPrefab);
						actor.SetOverheadUIIcon(helpedIcon, true);

						helpedIcon.instance.OnClick.AddListener(() => OnOverheadUIClickHelpReceived(actorId));

						if (actor.equipmentInfo.LatestFixedMessage == null)
							break;

						EquipmentFixedMessage message = actor.equipmentInfo.LatestFixedMessage;
						// Execution resumes here after the avatar download; the actor or icon may
						// have been destroyed in the meantime.
						Sprite sprite = await AvatarLoader.GetAvatarAsync(message.SocialNetworkType, message.SocialId);
						
						// The casts use Unity's overloaded bool test, which is false for destroyed
						// objects.
						if ((actor as MonoBehaviour) && helpedIcon.instance)
						{
							helpedIcon.instance.Avatar = sprite;
						}
						break;

					case EquipmentState.Locked:
						break;
				}
			}
		}
		#endregion

		#region Common Methods

		/// <summary>
		/// All four pointer events are cleared first, so handlers never stack on repeated calls.
		/// Placement handlers (down, up, drag) are bound only when editing with placing allowed;
		/// every other case gets the normal press and click handlers.
		/// </summary>
		protected override void SetActorEventHandlers(IEquipmentActor actor, bool editingMode, bool allowPlacing)
		{
			actor.pointerDownEvent.RemoveAllListeners();
			actor.pointerUpEvent.RemoveAllListeners();
			actor.pointerClickEvent.RemoveAllListeners();
			actor.dragEvent.RemoveAllListeners();

			if (editingMode)
			{
				if (allowPlacing)
				{
					actor.pointerDownEvent.AddListener(OnPlaceEquipmentPointerDown);
					actor.pointerUpEvent.AddListener(OnPlaceEquipmentPointerUp);
					actor.dragEvent.AddListener(OnPlaceEquipmentDrag);
				}
				else
				{
					actor.pointerDownEvent.AddListener(OnEquipmentPointerDown);
					actor.pointerUpEvent.AddListener(OnEquipmentPointerUp);
					actor.pointerClickEvent.AddListener(OnEquipmentClick);
				}
			}
			else
			{
				actor.pointerDownEvent.AddListener(OnEquipmentPointerDown);
				actor.pointerUpEvent.AddListener(OnEquipmentPointerUp);
				actor.pointerClickEvent.AddListener(OnEquipmentClick);
			}
		}

		/// <summary>
		/// Ignored while a pop-up window is open, during a preview, or while a long press is
		/// pending. Tapping the selected actor deselects it when allowed. Tapping another actor
		/// selects it, or shows a busy icon if it is in WorkPending. Non-selectable actors are
		/// ignored.
		/// </summary>
		private void ProcessEquipmentSelectionRequest(int equipmentActorId, bool allowDeselectIfSelected = true)
		{
			if (gui.windows.GetCurrentType() is PopUp)
				return;
			
			if (pendingEquipment != null || editPreparationCoroutine != null)
			{
				return;
			}

			if (selectedActor != null && equipmentActorId == selectedActor.id && allowDeselectIfSelected)
			{
				logic.SelectEquipmentRequest(EquipmentData.InvalidId);
			}
			else if (selectedActor == null || !(equipmentActorId == selectedActor.id))
			{
				IEquipmentActor equipmentActor;
				if (actors.TryGetValue(equipmentActorId, out equipmentActor))
				{
					if (equipmentActor.equipmentInfo.state == EquipmentState.WorkPending)
					{
						OverheadIconInstanceHolder<SingleActionIcon> busyEquipmentIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
							OverheadUIDataEquipment overheadUIData = new OverheadUIDataEquipment()
							{
								state = OverheadUIDataEquipment.State.Busy
							};
						overheadUIData.ApplyData(busyEquipmentIcon.instance);

						// The busy icon cannot be clicked and hides itself after autoHideDelay =
						// 1.
						busyEquipmentIcon.instance.interactable = false;
						busyEquipmentIcon.icon.autoHideDelay = 1;
						equipmentActor.SetOverheadUIIcon(busyEquipmentIcon, true);
					}
					else if (equipmentActor.selectable)
					{
						logic.SelectEquipmentRequest(equipmentActorId);
					}
				}
			}
		}

		/// <summary>
		/// First waits startPrepareEditTime, then re-checks the id, logic permission and
		/// editability, since they may have changed. It then animates the grid in, shows the
		/// spinner, waits startEditTime and asks the logic layer to enter edit mode. The final
		/// lines run on every path that reaches them, so the spinner is hidden and the handle
		/// cleared.
		/// </summary>
		private IEnumerator PrepareToEditJob(int editCandidateId, PointerEventData eventData)
		{
			Debug.Log("preapre to edit job");
			yield return new WaitForSeconds(startPrepareEditTime);

			if (editCandidateId != EquipmentData.InvalidId && logic.canEditEquip)
			{
				IEquipmentActor actor;
				if (actors.TryGetValue(editCandidateId, out actor))
				{
					if (logic.IsEditableEquipment(actor.id))
					{
						IRoomView room = clubInteractionProvider.activeRoom;
						if (room!=null)
						{
							room.RoomConductor.AnimateGrid(gridHiddenColor, gridActiveColor, gridAnimationTime);

							spinningWheelOverheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(actor.position);
							spinningWheelOverheadIcon.icon.gameObject.SetActive(true);

							yield return new WaitForSeconds(startEditTime);

							if (logic.EditEquipmentRequest(editCandidateId))
							{
								// Starts a drag straight from the held press. This only takes
								// effect if EditEquipmentRequest has already put an actor into
								// editingEquipment, because OnPlaceEquipmentPointerDown requires
								// it.
								OnPlaceEquipmentPointerDown(editCandidateId, eventData);
							}
						}
					}
				}
			}

			spinningWheelOverheadIcon.icon.gameObject.SetActive(false);
			editPreparationCoroutine = null;
		}

		/// <summary>
		/// Only acts while a job is pending: stops it, hides the spinner, and fades the grid out
		/// from its current colour if the job had already shown it.
		/// </summary>
		private void CancelEditPreparation()
		{
			if (editPreparationCoroutine != null)
			{
				StopCoroutine(editPreparationCoroutine);
				editPreparationCoroutine = null;

				spinningWheelOverheadIcon.icon.gameObject.SetActive(false);

				IRoomView room = clubInteractionProvider.activeRoom;
				if(room != null)
				{
					if (room.RoomConductor.GridActive)
						room.RoomConductor.AnimateGrid(room.RoomConductor.GridColor, gridHiddenColor, gridAnimationTime);
				}
			}
		}
        #endregion

        #region Overhead UI

        /// <summary>
        /// Iterates every actor and refreshes only the TV ones.
        /// </summary>
        private void UpdateOverheadUIForTV()
        {
	        foreach (var actor in actors.Values)
	        {
		        if (actor.equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.AdvertisingTV)
		        {
			        UpdateOverheadUI(actor);
		        }
	        }
        }

        private void OnRewardedVideoAvailable()
        {
            UpdateOverheadUIForTV();
        }

        private void OnSellConfirm()
        {
            logic.SellEditedEquipment();
        }
        #endregion

        #region Equipment Dragging

        /// <summary>
        /// Starts a drag only when none is active and the press hit something. It switches the
        /// pressing raycaster to the movement mask, moves the actor to the movement layer, hides
        /// the placement icon, records the grab offset and tells the camera it is in drag mode.
        /// </summary>
        private void OnPlaceEquipmentPointerDown(int actorId, PointerEventData eventData)
		{
			Debug.Log("OnPlaceEquipmentPointerDown"); 
			if (!movingEquipment && editingEquipment != null)
			{
				if (eventData.pointerPressRaycast.isValid)
				{
					if (eventData.pointerPressRaycast.module is PhysicsRaycaster)
					{
						PhysicsRaycaster r = eventData.pointerPressRaycast.module as PhysicsRaycaster;
						r.eventMask = equipmentMovementRaycastMask;
					}

					if (editingEquipmentOriginalLayer >= 0)
					{
						editingEquipmentOriginalLayer = editingEquipment.layer;
						editingEquipment.layer = equipmentMovementLayerIdx;
					}

					movingEquipment = true;
					equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = true;
					equipmentPlacementIcon.icon.gameObject.SetActive(false);
					editingEquipment.useDragThreshold = true;
					editingStartDelta = eventData.pointerPressRaycast.worldPosition - editingEquipment.position;

					SetDragEquipmentMode(true);
				}
			}
		}

		/// <summary>
		/// Undoes the pointer-down changes in reverse: editing mask, original layer, visible icon
		/// with frozen position, camera drag mode off.
		/// </summary>
		private void OnPlaceEquipmentPointerUp(int actorId, PointerEventData eventData)
		{			
			if (movingEquipment && editingEquipment != null)
			{
				if (eventData.pointerPressRaycast.module is PhysicsRaycaster)
				{
					PhysicsRaycaster r = eventData.pointerPressRaycast.module as PhysicsRaycaster;
					r.eventMask = equipmentEditingRaycastMask;
				}

				if (editingEquipmentOriginalLayer >= 0)
				{
					editingEquipment.layer = editingEquipmentOriginalLayer;
				}

				movingEquipment = false;
				equipmentPlacementIcon.icon.gameObject.SetActive(true);
				equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = false;
				SetDragEquipmentMode(false);
			}
		}

		/// <summary>
		/// Moves only after the pointer has travelled at least one full cell on x or z. For
		/// example, with cellSize 1 and the actor at local x 3.0, a desired x of 3.6 is ignored but
		/// 4.2 (a gap of 1.2) triggers a move. The point is aligned to room coordinates and a free
		/// spot is searched from there with the same heading and no rotation. If none is valid, the
		/// placement stays as it was.
		/// </summary>
		private void OnPlaceEquipmentDrag(int actorId, PointerEventData eventData)
		{
			if (movingEquipment && editingEquipment != null && eventData.pointerCurrentRaycast.isValid && eventData.hovered != null && !eventData.hovered.Any(o => (1 << o.layer & ignoreMovementOverLayers.value) != 0))
			{
				float cellSize = editingEquipment.roomConductor.coordsMapper.cellSize;

				EquipmentPlacement initialPlacement = editingEquipment.placement;
				Vector3 editingEquipmentLocalPosition = editingEquipment.localPosition;
				// The grab offset is removed before converting to the room's local space, so the
				// aligned position refers to the actor origin.
				Vector3 desiredPosition = editingEquipment.roomConductor.roomObject.transform.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition - editingStartDelta);
				Vector3 localDesiredPosition = desiredPosition;

				if (Math.Abs(localDesiredPosition.x - editingEquipmentLocalPosition.x) >= cellSize + Mathf.Epsilon ||
					Math.Abs(localDesiredPosition.z - editingEquipmentLocalPosition.z) >= cellSize + Mathf.Epsilon)
				{
					RoomCoordinates localDesiredCoordinates = editingEquipment.roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(localDesiredPosition, editingEquipment.orientedSize, editingEquipment.shiftRotated);
					IRoomView currentRoomView = clubInteractionProvider.GetRoom(editingEquipment.equipmentInfo.roomName.ToString());
					if (currentRoomView != null)
					{
						var placement = currentRoomView.FindFreeSpaceForEquipment(
							editingEquipment,
							new FindPlacementOptions
							{
								InitialHeading = editingEquipment.placement.Heading,
								StartingSearchPosition = localDesiredCoordinates,
								NoObjectsCollisions = true,
								NoRotate = true
							});

						if (placement.Position.IsValid)
						{
							editingEquipment.SetPlacement(placement);
							equipmentPlacementIcon.instance.confirmActive = editingEquipment.placementState.IsValid;
						}
					}
				}
			} 
		}

		#endregion

		#region Editing Equipment

		/// <summary>
		/// Three paths. A non-null candidate replaces the currently edited actor, or enters edit
		/// mode from scratch (threshold, other actors, raycaster, HUD and back button are switched
		/// once). A null candidate leaves edit mode and restores all of these. Passing the actor
		/// already being edited does nothing.
		/// </summary>
		private void SetEditMode(IEquipmentActor editingCandidate, bool canSellOrStore)
		{
			if (editingCandidate != null)
			{

				if (!ReferenceEquals(editingEquipment, editingCandidate))
				{
					gui.hud.exerciseSelectorPanel.Hide();
					gui.hud.skipPanel.Hide();
					this.EquipmentDeselected.Dispatch(null);

					if (editingEquipment != null)
					{
						// The previous actor drops back to the non-focused edit state that other
						// actors already have, and loses the shared placement icon.
						editingEquipment.SetEditMode(true, false);
						if (editingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
							editingEquipment.RemoveOverheadUIIcon();
						SetActorEventHandlers(editingEquipment, true, false);

						editingEquipment = null;
					}
					else
					{
						// The original threshold is saved only once, so switching between
						// candidates does not overwrite it with the edit value.
						if (standardDragThreshold <= 0 && EventSystem.current != null)
						{
							standardDragThreshold = EventSystem.current.pixelDragThreshold;
							EventSystem.current.pixelDragThreshold = editModeDragThreshold;
						}

						foreach (IEquipmentActor equipment in actors.Values)
						{
							if (!ReferenceEquals(editingCandidate, equipment)) 
							{
								equipment.SetEditMode(true, false);
							}
						}

						PhysicsRaycaster r = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
						if (r != null)
						{
							originalRaycasterMask = r.eventMask;
							r.eventMask = equipmentEditingRaycastMask;
						}

						gui.windows.states.inEditMode = true;
						gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Editing);
						// AddOnce: one back press per entry into edit mode.
						BackButtonClicked.AddOnce(OnFinishEditMode);
					}
					
					editingCandidate.SetEditMode(true, true);
					int editingCandidateId = editingCandidate.id;
					// Listeners are replaced, not added, and capture the candidate's id so old
					// closures cannot fire.
					equipmentPlacementIcon.instance.onCancelClick.RemoveAllListeners();
					equipmentPlacementIcon.instance.onCancelClick.AddListener(() => OnOverheadIconEditEquipmentCancel(editingCandidateId));
					equipmentPlacementIcon.instance.onConfirmClick.RemoveAllListeners();
					equipmentPlacementIcon.instance.onConfirmClick.AddListener(() => OnOverheadIconEditEquipmentConfirm(editingCandidateId));
					equipmentPlacementIcon.instance.onRotateClick.RemoveAllListeners();
					equipmentPlacementIcon.instance.onRotateClick.AddListener(() => OnOverheadIconEditEquipmentRotate(editingCandidateId));
					equipmentPlacementIcon.instance.onSellClick.RemoveAllListeners();
					equipmentPlacementIcon.instance.onSellClick.AddListener(() => OnOverheadIconEditEquipmentSell(editingCandidateId));

					// Init icon for equipment placement.
					OverheadUIDataEquipmentPlacement overheadUIData = new OverheadUIDataEquipmentPlacement(
						pendingEquipment != null ? OverheadUIDataEquipmentPlacement.Mode.New :
							(canSellOrStore ? OverheadUIDataEquipmentPlacement.Mode.Existing_StoreOrBreak : OverheadUIDataEquipmentPlacement.Mode.Existing_NoStoreOrBreak)
						, editingCandidate.editable && !editingCandidate.wallMounted, true);
					// Icon mode is New during a preview; otherwise canSellOrStore picks a mode
					// with or without store/sell. Rotation is offered only for editable,
					// non-wall-mounted actors.
					overheadUIData.ApplyData(equipmentPlacementIcon.instance);

					equipmentPlacementIcon.icon.worldPositionProvider = editingCandidate.defaultWorldPositionProvider;
					equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = true;
					equipmentPlacementIcon.instance.confirmActive = editingCandidate.placementState.IsValid;
					editingCandidate.SetOverheadUIIcon(equipmentPlacementIcon, true);
					// Default overhead icons are hidden, except those on the placement icon's
					// sorting layer.
					OverheadUIManager.instance.SetDefaultDisplayMode(false);
					OverheadUIManager.instance.ClearLayerExceptions();
					OverheadUIManager.instance.AddSortingLayerException(equipmentPlacementIcon.icon.sortingLayer);
					
					if (editingCandidate.editable)
					{
						editingCandidate.roomConductor.SetGridColor(gridActiveColor);
					}

					// Placement dragging is bound only for editable actors; others keep the normal
					// handlers while in edit mode.
					SetActorEventHandlers(editingCandidate, true, editingCandidate.editable);

					// Set last, because the code above still compares against the previously
					// edited actor.
					editingEquipment = editingCandidate;
				}
			}
			else if (editingEquipment != null)
			{
				editingEquipment.roomConductor.SetGridColor(gridHiddenColor);

				if (movementMarkerInstance != null)
				{
					movementMarkerInstance.gameObject.SetActive(false);
					movementMarkerInstance.transform.SetParent(transform, false);
				}

				foreach (IEquipmentActor equipment in actors.Values)
				{
					equipment.SetEditMode(false, false);
				}
				
				// A preview actor only has its icon and handlers reset. Owned equipment also gets
				// its normal state icon rebuilt.
				if (pendingEquipment != null)
				{
					if (pendingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
						pendingEquipment.RemoveOverheadUIIcon();

					SetActorEventHandlers(pendingEquipment, false, pendingEquipment.editable);
					pendingEquipment.SetEditMode(false, false);
				}
				else
				{
					if (editingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
					{
                        editingEquipment.RemoveOverheadUIIcon();
                        UpdateOverheadUI(editingEquipment);
                    }

					SetActorEventHandlers(editingEquipment, false, editingEquipment.editable);
				}
				
				OverheadUIManager.instance.ClearLayerExceptions();
				OverheadUIManager.instance.SetDefaultDisplayMode(true);
				// Cleared before restoring the raycaster and HUD, so anything triggered below
				// already sees the view outside edit mode.
				editingEquipment = null;
				SetDragEquipmentMode(false);

				PhysicsRaycaster r = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
				if (r != null)
				{
					r.eventMask = originalRaycasterMask;
				}

				gui.windows.states.inEditMode = false;
				
				gui.hud.ModeSelectStrategy.SetPreviousMode();

				// Restored only if it was saved, then marked as no longer saved.
				if (standardDragThreshold > 0 && EventSystem.current != null)
				{
					EventSystem.current.pixelDragThreshold = standardDragThreshold;
					standardDragThreshold = -1;
				}
			}
		}

		/// <summary>
		/// Event handler for back button click event.
		/// </summary>
		private void OnFinishEditMode()
		{
			// Restores the HUD mode, then behaves like the placement icon's cancel button.
			gui.hud.ModeSelectStrategy.SetPreviousMode();
			
			if (editingEquipment != null)
			{
				this.OnOverheadIconEditEquipmentCancel(editingEquipment.id);
			}
		}

		/// <summary>
		/// Confirms equipment placement.
		/// </summary>
		private void FinishEditMode()
		{
			// Only sends InvalidId to the logic layer; this method does not call SetEditMode
			// itself.
			logic.EditEquipmentRequest(EquipmentData.InvalidId);
		}

		#endregion

		#region Miscellaneous

		private void SetDragEquipmentMode(bool enabled)
		{
			Debug.Log($"SetDragEquipmentMode {enabled}");
			// Looked up on every call, so a missing camera controller simply skips the flag.
			CameraController cameraController = Camera.main.GetComponent<CameraController>();
			if (cameraController != null)
			{
				cameraController.states.dragEquip = enabled;
			}
		}

		private void ShowSkipPanel(IEquipmentInfo equipmentInfo, string actionName, bool animatedButton = false)
		{
			// Equipment without a skippable process shows no panel.
			ISkippable skippable = equipmentInfo.Skippable;

			if (skippable != null)
			{
				int id = equipmentInfo.id;

                // The panel's hide condition turns true as soon as the selection leaves this id.
                gui.hud.skipPanel.Display(skippable, animatedButton,
					() => logic.selectedEquipmentId != id, null, actionName);
			}
		}
		#endregion

		#region Windows
		/// <summary>
		/// Modal windows, or windows that hide overhead UI, clear the equipment selection.
		/// </summary>
		private void OnWindowOpened(bool isModal, bool hideOverheadUI)
		{
			if (isModal || hideOverheadUI)
				logic.SelectEquipmentRequest(EquipmentData.InvalidId);
		}
		#endregion

		#region HUD
		/// <summary>
		/// Ignored for the actor being edited. Otherwise the selection signal is dispatched and the
		/// panel matching the state is shown: a skip panel for repairing or assembling, nothing for
		/// broken or assembly complete. The HUD is refreshed in every non-ignored case.
		/// </summary>
		private void OnEquipmentSelected_HUDUpdate(int id, IEquipmentInfo equipmentInfo)
		{
			if (editingEquipment != null && editingEquipment.id == id)
				return;

			IEquipmentActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				this.EquipmentSelected.Dispatch(actor);
			}

			switch (equipmentInfo.state)
			{
				case EquipmentState.Idle:
					if (equipmentInfo.estateType.itemType == EstateType.Subtype.Generic || 
						equipmentInfo.estateType.itemType == EstateType.Subtype.ActiveDecor)
					{
						EstateType exerciseSelectorTypes = equipmentInfo.estateType;
						EquipmentUpgradeInfo premiumUpgradeInfo;
						EquipmentUpgradeInfo platinumUpgradeInfo;
						UpgradeAvailabilityState upgradeState = logic.GetEquipmentUpgradeInfo(id, out premiumUpgradeInfo, out platinumUpgradeInfo);

						if (equipmentInfo.estateType.itemType == EstateType.Subtype.Training)
						{
							// Update equipment icons.
							bool containsCharacterInfo = false;
							if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
							{
								ICharacterActor selectedCharacter = characterInteractionProvider.GetCharacterActorBy(characterInteractionProvider.selectedCharacterId);
								if (selectedCharacter != null && selectedCharacter.personInfo.isPlayerControllable && selectedCharacter.personInfo.canBeTrainedByPlayer)
								{
									containsCharacterInfo = true;
								}
							}

							gui.hud.exerciseSelectorPanel.UpdateIcons(exerciseSelectorTypes);
							gui.hud.exerciseSelectorPanel.SetUpgradeStates(upgradeState, equipmentInfo.upgradeLevel, platinumUpgradeInfo != null ? platinumUpgradeInfo.unlockLevel : 0);
							gui.hud.exerciseSelectorPanel.Show();
						}
					}
					break;

				case EquipmentState.Repairing:
					ShowSkipPanel(equipmentInfo, Loc.Get("idRepair"));
					break;

				case EquipmentState.Assembling:
					ShowSkipPanel(equipmentInfo, Loc.Get("idAssembling"));
					break;

				case EquipmentState.Broken:
					break;

				case EquipmentState.AssemblyComplete:
					break;
			}

			gui.hud.RequestUpdateHUD();
		}
		
		/// <summary>
		/// Dispatches the deselection signal and, for training equipment, hides both panels. The
		/// HUD is refreshed even when the id has no actor.
		/// </summary>
		private void OnEquipmentDeselected_HUDUpdate(int id)
		{
			IEquipmentActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				this.EquipmentDeselected.Dispatch(actor);
				if (actor.equipmentInfo.estateType.itemType == EstateType.Subtype.Training)
				{
					gui.hud.exerciseSelectorPanel.Hide();
					gui.hud.skipPanel.Hide();
				}
			}

			gui.hud.RequestUpdateHUD();
		}
		#endregion

		#region Camera
		/// <summary>
		/// Only pans beyond the camera's threshold cancel a pending long press; small jitter does
		/// not.
		/// </summary>
		private void OnCameraMove(float moveDist, bool overThreshold)
		{
			if (overThreshold)
			{
				CancelEditPreparation();
			}
		}
		
		private void OnCameraDualTouch()
		{
			CancelEditPreparation();
		}
		#endregion
		
		#region Player Profile
		
		/// <summary>
		/// The TV icon depends on the player level, so a level-up can reveal it.
		/// </summary>
		private void OnLevelUp(int level)
		{
			UpdateOverheadUIForTV();
		}

		#endregion
		
		#region Upgrades

		/// <summary>
		/// Opens the upgrade window for the selected equipment with its icon, localized name,
		/// upgrade state, current level, platinum balance and both upgrade infos.
		/// </summary>
		private void OnExerciseSelectorUpgradeEquipmentClick()
		{
			int equipmentId = logic.selectedEquipmentId;
			if (equipmentId != EquipmentData.InvalidId && actors.TryGetValue(equipmentId, out var equipmentActor))
			{
				EstateType estateType = equipmentActor.equipmentInfo.estateType;
				
				EquipmentUpgradeInfo platinumUpgradeInfo;
				EquipmentUpgradeInfo premiumUpgradeInfo;
				UpgradeAvailabilityState upgradeState = logic.GetEquipmentUpgradeInfo(equipmentId, out premiumUpgradeInfo, out platinumUpgradeInfo);
				gui.upgradeEquipment.Show(equipmentId,
					null,
					ResourcesProvider.GetEquipmentIcon(estateType.locNameId),
					Loc.Get(estateType.locNameId),
					upgradeState,
					equipmentActor.equipmentInfo.upgradeLevel, Wallet.GetAmountOf(CurrencyType.Platinum), 
					premiumUpgradeInfo, platinumUpgradeInfo);
			}
		}
		
		/// <summary>
		/// Acts only when the upgrade is available and platinum upgrade info exists. An affordable
		/// price upgrades directly. Otherwise a shortage dialog offers the bank or a bucks top-up,
		/// and confirming it upgrades with the second flag set to true. A null shortage cost ends
		/// the attempt silently.
		/// </summary>
		private void OnUpgradeEquipmentClick(int upgradeCandidateId)
		{
			if (upgradeCandidateId == EquipmentData.InvalidId)
				return;

			EquipmentUpgradeInfo platinumUpgradeInfo;
			EquipmentUpgradeInfo premiumUpgradeInfo;
			UpgradeAvailabilityState upgradeState = logic.GetEquipmentUpgradeInfo(upgradeCandidateId, out premiumUpgradeInfo, out platinumUpgradeInfo);

			if (upgradeState == UpgradeAvailabilityState.EquipmentAvailable && platinumUpgradeInfo != null)
			{
				var upgradePrice = platinumUpgradeInfo.Price;
				if (playerProfileInteractionProvider.CanSpend(upgradePrice))
				{
					logic.UpgradeEquipment(upgradeCandidateId, false);
				}
				else
				{
					var shortageCost = playerProfileInteractionProvider.GetShortageCost(upgradePrice);
					if (shortageCost == null)
						return;

					gui.confirmWithBucks.OnNeedResources2(shortageCost, playerProfileInteractionProvider.storage.GetExtraBucksPrice(upgradePrice).value);
					// Opening the shop targets the bank window on the FitBucks tab and logs where
					// it was opened from.
					gui.confirmWithBucks.OnOpenShop = () =>
					{
						this.WindowWithOptionsRequest.Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.Bank(), new BankWindowOptions { Currency = CurrencyType.FitBucks });
						Analytics.DetailedGameEvent($"Bank Open", "From", $"UpgradeEquipmentClick");
					};
					gui.confirmWithBucks.OnConfirm = () =>
					{
						logic.UpgradeEquipment(upgradeCandidateId, true);
					};
				}
			}
		}

		#endregion
    }
}
