/*
 * Keeps a piece of room equipment in step with its logical placement, occupation-map registration
 * and on-screen state. A committed placement is registered in the room's occupation map. During
 * edit mode, a separate pending placement is only checked against the map, and it is committed or
 * rolled back when editing ends. Init must run before most other members because it supplies the
 * equipment info, actor settings and helper instances (carpet, selection marker, delivery
 * impostor, repair/locked marker). While a character uses the equipment, the animator and shadow
 * colour are switched, and navigation points are built from named child transforms snapped onto
 * the NavMesh.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors
{
    [ExecuteInEditMode]
    public abstract class EquipmentActor : Actor<int>, IEquipmentActor, IEquipmentActorEvents, IDragHandler, IInitializePotentialDragHandler
    {
        #region Private constants
        /// <summary>
        /// Delay in seconds between StopUsingEquipment and the switch from the animated main model
        /// to the impostor renderer.
        /// </summary>
        private static readonly float impostorCooldownTime = 5f;

        /// <summary>
        /// Name prefixes of child transforms that Awake collects as approach, working and leaving
        /// navigation points.
        /// </summary>
        private static readonly string approachPointPrefix = "approach_point";
        private static readonly string workingPointPrefix = "working_point";
        private static readonly string leavingPointPrefix = "leaving_point";
        /// <summary>
        /// Child renderers with this tag are hidden and shown together with the main model.
        /// </summary>
        private static readonly string auxRenderersTag = "Equipment";
        #endregion

        #region Public Inspector settings
        /// <summary>
        /// Overwritten by Init with the id of the equipment info's estate type.
        /// </summary>
        [HideInInspector]
        public int estateType;
        #region Sizes and orientation
        [Header("Occupation settings.")]
        [Tooltip("Equipment uses floor space specified bt size (default). Turn off for pure wall-mounted equipment. It's size is still used for placement and must be valid but it doesn't gets 'occupied'.")]
        public bool occupiesFloorSpace = true;
        [Header("Sizes and orientation")]
        public RoomCoordinates size;
        [Tooltip("Additional shift from pivot (X and Z are in room cell scale!, Y is in native scale).")]
        public Vector3 shift;
        [Tooltip("This shift is applied for carpets and selection markers.")]
        public Vector3 carpetAndMarkersShift;
        [Tooltip("Additional rotation (in degrees) that is applied to object.")]
        public float additionalRotation;
        [Tooltip("Width that it occupies on floor (in room cells). Optional, set to 0 if it doesn't use wall space.")]
        public bool wallMounted;
        [Tooltip("Uses additional 1-cell wall margin disallowing placement of other wall objects too close.")]
        public bool hasWallMargin;
        #endregion
        #region Gameplay settings
        [Header("Gameplay settings.")]
        public bool alwaysAnimated = false;
        public bool editable = true;
        public bool selectable = true;
        public bool initiallyLocked = false;
        /// <summary>
        /// Only has an effect for static equipment with a value above zero; UpdateAvailability then
        /// toggles the object by the level requirement.
        /// </summary>
        public int showAtLevel = 0;
        #endregion
        #region Prefabs
        [Header("Prefabs of helper objects.")]
        public GameObject carpetPrefab;
        public GameObject selectionPrefab;
        /// <summary>
        /// If left empty, Init falls back to the generic prefab passed in.
        /// </summary>
        public GameObject deliveryImpostorPrefab;
        public GameObject repairOrLockedMarkerPrefab;
        #endregion
        #region Animations transitions settings
        [Header("Animation transition settings.")]
        public float exerciseMovementTransitionTime;
        public float exerciseRotationTransitionTime;
        #endregion
        #endregion
        #region Private fields
        #region Room placement fields
        /// <summary>
        /// Committed placement; it is the one held in the occupation map whenever the actor is not
        /// being edited.
        /// </summary>
        protected EquipmentPlacement placement;
        /// <summary>
        /// Created lazily by the interface property, so OnDrag fires nothing until some caller has
        /// read it.
        /// </summary>
        protected EquipmentActorDragEvent dragEvent;
        /// <summary>
        /// The root's obstacle in slot zero, followed by the result of GetComponentsInChildren.
        /// Stays null when the root has no NavMeshObstacle, and SetObstaclesState then does
        /// nothing.
        /// </summary>
        protected NavMeshObstacle[] obstacles;
        protected Transform[] approachingPoints;
        protected Transform[] leavingPoints;
        protected Transform[] workingPoints;
        #endregion
        #region Rendering fields
        public IEquipmentInfo equipmentInfo;
        /// <summary>
        /// Placement being moved around during edit mode. EndEditMode copies it into placement only
        /// if the occupation check passes.
        /// </summary>
        protected EquipmentPlacement pendingPlacement;
        /// <summary>
        /// Result of the last occupation-map add or check. It is passed by ref when the equipment
        /// is removed from the map.
        /// </summary>
        protected PlacementResult placementState;
        protected GameObject carpet;
        protected GameObject selectionMarker;
        protected Animator animator;
        /// <summary>
        /// Kept so a new StartUsingEquipment or StopUsingEquipment can stop a countdown that is
        /// still waiting.
        /// </summary>
        protected IEnumerator switchToImpostorJob;
        /// <summary>
        /// Non-null while a wrong-placement highlight is active. CancelWrongPlacementHighlight only
        /// undoes anything while it is set.
        /// </summary>
        protected IEnumerator wrongPlacementHighlightJob;
        /// <summary>
        /// -1 means no exercise animation. Values of zero or more are sent to the animator selector
        /// and keep the main model visible.
        /// </summary>
        protected int selectedEquipmentAnimation;
        protected float animationSpeed;
        protected Renderer mainMeshRenderer;
        protected Renderer impostorMeshRenderer;
        /// <summary>
        /// Whichever of the main or impostor renderer is currently the visible one; HideMainModel
        /// and ShowMainModel act on it.
        /// </summary>
        protected Renderer currentMeshRenderer;
        protected Renderer[] auxRenderers;
        protected EquipmentActorSettings actorSettings;
        protected MaterialsReplacement materialsReplacement;
        protected GameObject deliveryImpostorInstance;
        protected GameObject repairOrLockedMarkerInstance;
        protected bool editingThisEquipment;
        /// <summary>
        /// Layer recorded in Awake; UpdateVisibility restores it when leaving Hidden display mode.
        /// </summary>
        protected int originalLayer;
        /// <summary>
        /// Two property blocks for the shadow renderer that differ only in ColorSelector: 0 when
        /// idle, 1 while the equipment is in use.
        /// </summary>
        protected MaterialPropertyBlock shadowNormalMPB;
        protected MaterialPropertyBlock shadowUsingMPB;

        /// <summary>
        /// Character currently on the equipment. UpdateLocalTransform snaps it to the working point
        /// for its tier whenever the equipment moves.
        /// </summary>
        protected Transform workingCharacterTransform;
        protected int workingCharacterExerciseTier;

        /// <summary>
        /// Cached result of the last approach query. StopUsingEquipment clears it.
        /// </summary>
        protected NavigationPoint? lastClosestApproachingPoint;
        #endregion
        #endregion
        #region Events
        /// <summary>
        /// Raised with the actor id and placement only when a committed placement ends up valid.
        /// </summary>
        public event EquipmentActorPlacementUpdated onEquipmentActorPlacementUpdated;
        #endregion
        #region Public properties
        #region IEquipmentActor Properties
        IEquipmentInfo IEquipmentActor.equipmentInfo => equipmentInfo;
        int IEquipmentActor.selectedEquipmentAnimation { set { selectedEquipmentAnimation = value; } }

        float IEquipmentActor.animationSpeed { set { animationSpeed = value; } }

        /// <summary>
        /// Y angle with additionalRotation removed, kept in 0–360. Example: local Y of 30 and
        /// additionalRotation of 90 give (30 + 360 − 90) % 360 = 300. X and Z are returned
        /// unchanged.
        /// </summary>
        public Vector3 rotationEuler
        {
            get
            {
                Vector3 rotation = transform.localRotation.eulerAngles;
                if (additionalRotation != 0f)
                    rotation.y = (rotation.y + 360f - additionalRotation) % 360f;
                return rotation;
            }
        }

        /// <summary>
        /// Reports the pending placement while this actor is being edited, so occupation checks
        /// made through the interface see the dragged position.
        /// </summary>
        EquipmentPlacement IEquipmentActor.placement => editingThisEquipment ? pendingPlacement : placement;
        /// <summary>
        /// For wall-mounted equipment, returns the cell where the wall strip starts. Headings 0 and
        /// 1 use the position itself; heading 2 moves to the last row and heading 3 to the last
        /// column. Example: at position (4,2) with an oriented size of (2,3), heading 2 gives (4, 2
        /// + 3 − 1) = (4,4). Headings outside 0–3, and equipment that is not wall-mounted, fall
        /// through to the plain position.
        /// </summary>
        public RoomCoordinates wallPosition
        {
            get
            {
                if (wallMounted)
                {
                    EquipmentPlacement p = editingThisEquipment ? pendingPlacement : placement;
                    RoomCoordinates s = orientedSize;
                    switch (p.Heading)
                    {
                        case 0:
                            return new RoomCoordinates(p.Position.x, p.Position.y);
                        case 1:
                            return new RoomCoordinates(p.Position.x, p.Position.y);
                        case 2:
                            return new RoomCoordinates(p.Position.x, p.Position.y + s.y - 1);
                        case 3:
                            return new RoomCoordinates(p.Position.x + s.x - 1, p.Position.y);
                    }
                }

                return editingThisEquipment ? pendingPlacement.Position : placement.Position;
            }
        }
        /// <summary>
        /// Same as wallPosition, but with hasWallMargin the start moves back one cell along the
        /// wall. Headings 0 and 2 move in x and headings 1 and 3 move in y; for example, heading 0
        /// at (4,2) gives (3,2).
        /// </summary>
        public RoomCoordinates wallPositionWithMargin
        {
            get
            {
                if (wallMounted)
                {
                    EquipmentPlacement p = editingThisEquipment ? pendingPlacement : placement;
                    RoomCoordinates s = orientedSize;

                    int margin = (hasWallMargin ? 1 : 0);
                    switch (p.Heading)
                    {
                        case 0:
                            return new RoomCoordinates(p.Position.x - margin, p.Position.y);
                        case 1:
                            return new RoomCoordinates(p.Position.x, p.Position.y - margin);
                        case 2:
                            return new RoomCoordinates(p.Position.x - margin, p.Position.y + s.y - 1);
                        case 3:
                            return new RoomCoordinates(p.Position.x + s.x - 1, p.Position.y - margin);
                    }
                }

                return editingThisEquipment ? pendingPlacement.Position : placement.Position;
            }
        }
        RoomCoordinates IEquipmentActor.size => size;
        /// <summary>
        /// Wall strip is size.x long and one cell deep. With the margin it grows by two, so a
        /// size.x of 3 becomes 5, matching the start moved back by one cell.
        /// </summary>
        RoomCoordinates IEquipmentActor.wallSize => (wallMounted ? new RoomCoordinates(size.x, 1) : size);
        RoomCoordinates IEquipmentActor.wallSizeWithMargin => (wallMounted ? new RoomCoordinates(hasWallMargin ? size.x + 2 : size.x, 1) : size);

        /// <summary>
        /// Size rotated by the heading of whichever placement is current (pending while editing).
        /// </summary>
        public RoomCoordinates orientedSize => size.GetOrientedSize(editingThisEquipment ? pendingPlacement.Heading : placement.Heading);
        public RoomCoordinates orientedWallSize
        {
            get
            {
                // Equipment that is not wall-mounted reports an empty wall size.
                if (!wallMounted)
                    return new RoomCoordinates();

                int heading = (editingThisEquipment ? pendingPlacement.Heading : placement.Heading);
                return RoomCoordinates.GetOrientedSize(new RoomCoordinates(size.x, 1), heading);
            }
        }
        public RoomCoordinates orientedWallSizeWithMargin
        {
            get
            {
                // Equipment that is not wall-mounted reports an empty wall size, with or without
                // margin.
                if (!wallMounted)
                    return new RoomCoordinates();

                int heading = (editingThisEquipment ? pendingPlacement.Heading : placement.Heading);
                return RoomCoordinates.GetOrientedSize(new RoomCoordinates(hasWallMargin ? size.x + 2 : size.x, 1), heading);
            }
        }

        bool IEquipmentActor.occupiesFloorSpace => occupiesFloorSpace;

        bool IEquipmentActor.wallMounted => wallMounted;

        Vector3 IEquipmentActor.shift => shift;
        /// <summary>
        /// Always rotated by the committed placement's heading, even during edit mode.
        /// </summary>
        public Vector3 shiftRotated => placement.GetShiftRotated(shift);

        int IEquipmentActor.estateType => estateType;
        PlacementResult IEquipmentActor.placementState => placementState;
        EquipmentActorDragEvent IEquipmentActor.dragEvent => dragEvent ?? (dragEvent = new EquipmentActorDragEvent());

        /// <summary>
        /// Copied into the pointer event by OnInitializePotentialDrag.
        /// </summary>
        public bool useDragThreshold { get; set; }

        int IEquipmentActor.layer
        {
            get { return this.gameObject.layer; }
            set { gameObject.layer = value; }
        }
        string IEquipmentActor.name
        {
            get { return gameObject.name; }
        }

        /// <summary>
        /// Footprint converted to world-plane units, using the wall strip for wall-mounted
        /// equipment. It is zero without a room conductor, and StartEditMode then leaves the
        /// movement marker hidden.
        /// </summary>
        private Vector2 size2D => (roomConductor != null) ? roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(wallMounted ? orientedWallSize : orientedSize) : Vector2.zero;

        bool IEquipmentActor.initiallyLocked => initiallyLocked;
        bool IEquipmentActor.editable => editable;
        bool IEquipmentActor.selectable => selectable;
        int IEquipmentActor.showAtLevel => showAtLevel;

        /// <summary>
        /// Returned only for actors that are not always animated, have an Animator, and have a
        /// skinned renderer with a mesh somewhere in their children, inactive ones included;
        /// otherwise null.
        /// </summary>
        SkinnedMeshRenderer IEquipmentActor.skinnedMeshRenderer
        {
            get
            {
                if (!alwaysAnimated && GetComponent<Animator>() != null)
                {
                    SkinnedMeshRenderer r = transform.GetComponentInChildren<SkinnedMeshRenderer>(true);
                    if (r != null && r.sharedMesh != null)
                    {
                        return r;
                    }
                }

                return null;
            }
        }

        #endregion
        #endregion
        #region Private properties
        /// <summary>
        /// The explicit cast throws if the shared provider does not implement the equipment
        /// interface.
        /// </summary>
        private IEquipmentActorSharedDataProvider SharedDataProvider => (IEquipmentActorSharedDataProvider) sharedDataProvider;
        #endregion
        #region Mono
        /// <summary>
        /// Base Awake runs first, then shadow blocks, placement and renderer lookups are set up.
        /// Because of ExecuteInEditMode this also runs in the editor.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (shadowRenderer != null)
            {
                // determine normal block
                shadowNormalMPB = new MaterialPropertyBlock();
                shadowRenderer.GetPropertyBlock(shadowNormalMPB);
                shadowNormalMPB.SetFloat("ColorSelector", 0f);
    
                // determine using block
                shadowUsingMPB = new MaterialPropertyBlock();
                shadowRenderer.GetPropertyBlock(shadowUsingMPB);
                shadowUsingMPB.SetFloat("ColorSelector", 1f);
    
                // start with normal
                shadowRenderer.SetPropertyBlock(shadowNormalMPB);
            }

            // The room conductor may still be absent here; in that case placement is left for Init
            // to set.
            if (roomConductor != null)
            {
                // The mapper is refreshed before the placement is derived from the current
                // transform.
                roomConductor.coordsMapper.Update(false);
                placement = CalculateCurrentPlacement();
            }
            animator = gameObject.GetComponent<Animator>();

            // Lookup order is skinned renderer on the root, mesh renderer on the root, then the
            // same two types among the children, inactive ones included.
            mainMeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
            if (mainMeshRenderer == null) mainMeshRenderer = transform.GetComponent<MeshRenderer>();
            if (mainMeshRenderer == null) mainMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>(true);
            if (mainMeshRenderer == null) mainMeshRenderer = transform.GetComponentInChildren<MeshRenderer>(true);
            
            currentMeshRenderer = mainMeshRenderer;
            auxRenderers = transform.GetComponentsInChildsForObjectsWithTag<Renderer>(auxRenderersTag).ToArray();

            materialsReplacement = gameObject.GetComponent<MaterialsReplacement>();
            originalLayer = gameObject.layer;

            approachingPoints = transform.GetChildsWithNamePrefix(approachPointPrefix).ToArray();
            leavingPoints = transform.GetChildsWithNamePrefix(leavingPointPrefix).ToArray();
            // Sorted by name so working-point index follows exercise tier. Names are compared as
            // text, not as numbers.
            workingPoints = transform.GetChildsWithNamePrefix(workingPointPrefix).OrderBy(t => t.name).ToArray();
        }

        protected void Start()
        {
            // ExecuteInEditMode also runs Start in the editor, so the interactable is only added
            // in play mode.
            if (Application.isPlaying)
            {
                gameObject.AddComponent<EquipmentInteractable>();
            }
        }

        /// <summary>
        /// Ends edit mode without committing or raising the event, then removes the equipment from
        /// the occupation map. The conductor is cleared so OnDestroy does not remove it a second
        /// time.
        /// </summary>
        public override void Destroy()
        {
            EndEditMode(true);
            dragEvent?.RemoveAllListeners();
            if (roomConductor != null && editingThisEquipment == false)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                roomConductor = null;
            }
            base.Destroy();

        }

        /// <summary>
        /// Engine callback. It removes the equipment from the map if Destroy has not already done
        /// so, and destroys the carpet and marker immediately.
        /// </summary>
        protected void OnDestroy()
        {
            if (roomConductor != null && editingThisEquipment == false)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                roomConductor = null;
            }
            CleanupCarpetAndSelection();

            carpetPrefab = null;
            selectionPrefab = null;
        }

        /// <summary>
        /// Order matters. Base Init runs first, then info and settings are stored, the committed
        /// placement is taken from the info and the transform is moved to it. Helpers are created
        /// after that, and only then are state visuals, visibility and availability applied.
        /// </summary>
        void IEquipmentActor.Init(IEquipmentActorSharedDataProvider sharedDataProvider, int id, IEquipmentInfo equipmentInfo, RoomConductor roomConductor, DisplayMode displayMode, GameObject genericDeliveryImpostorPrefab, GameObject genericRepairOrLockedMarkerPrefab, EquipmentActorSettings actorSettings)
        {
            Init(sharedDataProvider, id, roomConductor, displayMode, false);
            this.equipmentInfo = equipmentInfo;
            estateType = equipmentInfo.estateType.id;
            this.actorSettings = actorSettings;

            placement = equipmentInfo.placement;
            selectedEquipmentAnimation = -1;
            animationSpeed = 1f;
            editingThisEquipment = false;

            UpdateLocalTransform(equipmentInfo.placement);

            NavMeshObstacle[] a = GetComponentsInChildren<NavMeshObstacle>();
            NavMeshObstacle b = GetComponent<NavMeshObstacle>();
            // GetComponentsInChildren returns an array rather than null, so this list is only
            // built when the root carries an obstacle.
            if (a != null && b != null)
            {
                obstacles = new NavMeshObstacle[a.Length + 1];
                obstacles[0] = b;
                Array.Copy(a, 0, obstacles, 1, a.Length);
            }

            if (animator != null)
            {
                // Rebind resets the animator. Unless alwaysAnimated is set, it then stays disabled
                // until StartUsingEquipment.
                animator.Rebind();
                if (!alwaysAnimated)
                {
                    animator.enabled = false;
                }
            }

            if (repairOrLockedMarkerPrefab == null && genericRepairOrLockedMarkerPrefab != null)
                repairOrLockedMarkerPrefab = genericRepairOrLockedMarkerPrefab;
            if (repairOrLockedMarkerPrefab)
            {
                InstantiateRepairMarker();
            }

            if (deliveryImpostorPrefab == null && genericDeliveryImpostorPrefab != null)
                deliveryImpostorPrefab = genericDeliveryImpostorPrefab;
            // The impostor is created for both delivery and locked states, but only the
            // in-delivery branch below shows it.
            if (deliveryImpostorPrefab != null && (equipmentInfo.isInDelivery || equipmentInfo.isLocked))
            {
                InstantiateDeliveryImpostor();
            }

            // Only one branch runs, with priority locked, then in delivery, then repairing, then
            // broken.
            if (equipmentInfo.isLocked)
            {
                SetLockedEquipmentMaterials(true);
                ShowRepairOrUnlockMarker(true);
            }
            else if (equipmentInfo.isInDelivery)
            {
                ShowDeliveryImpostor(true);
                HideMainModel();
                ShowRepairOrUnlockMarker(false);
            }
            else if (equipmentInfo.isRepairing)
            {
                ShowRepairOrUnlockMarker(true);
            }
            else if (equipmentInfo.isBroken)
            {
                (this as IEquipmentActor).SetRepairMode(true);
            }

            InstantiateCarpetAndSelection();
            UpdateVisibility();
            UpdateAvailability();
        }

        /// <summary>
        /// The heading comes from the Y angle without additionalRotation, truncated to an integer.
        /// The position is snapped to the nearest room cell using the oriented size and the rotated
        /// shift. A room conductor is required.
        /// </summary>
        public EquipmentPlacement CalculateCurrentPlacement()
        {
            int heading = EquipmentPlacement.GetHeadingFromDegrees((int) (rotationEuler.y % 360f));
            return new EquipmentPlacement(roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(localPosition, size.GetOrientedSize(heading), EquipmentPlacement.GetShiftRotated(shift, heading)), heading);
        }

        /// <summary>
        /// Three cases. Editing an editable actor updates only the pending placement and checks it
        /// against the map. Outside edit mode, the committed placement is moved within the
        /// occupation map and the event fires if the result is valid. With an invalid size, only
        /// the heading and rotation change.
        /// </summary>
        void IEquipmentActor.SetPlacement(EquipmentPlacement newPlacement)
        {
            if (size.IsValidSize)
            {
                CancelWrongPlacementHighlight();
                // The transform follows the new placement even when the actor is being edited but
                // is not editable, in which case the pending placement stays unchanged.
                UpdateLocalTransform(newPlacement);

                if (editingThisEquipment)
                {
                    if (editable)
                    {
                        int oldHeading = pendingPlacement.Heading;
                        // Assigned before the check because CheckOccupationMap reads the pending
                        // placement through the interface while editing.
                        pendingPlacement = newPlacement;

                        PlacementResult previousState = placementState;
                        placementState = roomConductor.CheckOccupationMap(this, true);
                        // The marker colour and materials are only touched when the validity state
                        // changes, not on every drag step.
                        if (previousState != placementState)
                        {
                            ToggleSelectionMarker(true, placementState.IsValid ? actorSettings.activeSelection : actorSettings.wrongPlacement, actorSettings.selectionActiveLayer);
                            SetWrongPlacementMaterials(!placementState.IsValid);
                        }

                        EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                        if (marker != null)
                        {
                            // The marker is only resized when the heading changes; its state is
                            // updated on every call.
                            if (oldHeading != newPlacement.Heading)
                                marker.UpdateSize(size2D, newPlacement.Heading, additionalRotation);

                            marker.UpdateState(newPlacement, size, roomConductor.RoomSize, wallMounted);
                        }
                    }
                }
                else
                {
                    // Old cells are freed before placement changes, and the new placement must be
                    // set before AddEquipmentToOccupationMap reads it through the interface.
                    roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);

                    placement = newPlacement;

                    placementState = roomConductor.AddEquipmentToOccupationMap(this);
                    if (placementState.IsValid && onEquipmentActorPlacementUpdated != null)
                    {
                        onEquipmentActorPlacementUpdated.Invoke(id, newPlacement);
                    }

                    SetWrongPlacementMaterials(!placementState.IsValid);
                }
            }
            else
            {
                // Equipment without a valid size only gets its rotation updated; position,
                // occupation map and event are all skipped.
                if (newPlacement != placement)
                {
                    placement = newPlacement;

                    transform.localRotation = Quaternion.Euler(0f, newPlacement.GetHeadingDegrees(wallMounted) + additionalRotation, 0f);
                }
            }
        }

        /// <summary>
        /// Reverts the transform and the pending placement to the committed placement. Outside edit
        /// mode it also re-registers the equipment in the occupation map and refreshes the
        /// wrong-placement materials.
        /// </summary>
        void IEquipmentActor.ResetPlacement()
        {
            if (roomConductor != null)
            {
                if (size.IsValidSize)
                {
                    if (!editingThisEquipment)
                    {
                        roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                    }
                }
            }

            if (editable)
            {
                pendingPlacement = placement;
                UpdateLocalTransform(placement);

                if (editingThisEquipment)
                {
                    // While editing, the reverted pending placement is only checked, not added to
                    // the map.
                    placementState = roomConductor.CheckOccupationMap(this, true);
                    SetWrongPlacementMaterials(!placementState.IsValid);
                }
            }

            if (roomConductor != null && size.IsValidSize && !editingThisEquipment)
            {
                placementState = roomConductor.AddEquipmentToOccupationMap(this);
                SetWrongPlacementMaterials(!placementState.IsValid);
            }
        }

        /// <summary>
        /// When selected, the marker pulses and the actor pings. Deselecting restores scale, and
        /// any wrong-placement highlight is cancelled either way.
        /// </summary>
        public override void SetSelection(bool selected)
        {
            ToggleSelectionMarker(selected, actorSettings.activeSelection, selected ? actorSettings.selectionActiveLayer : actorSettings.selectionNormalLayer, selected);
            if (currentOverheadUIIcon != null)
                currentOverheadUIIcon.FrontIcon = selected;

            CancelWrongPlacementHighlight();
        }

        public override void SetDisplayMode(DisplayMode displayMode)
        {
            base.SetDisplayMode(displayMode);
            UpdateVisibility();
        }

        public void UpdateAvailability()
        {
            // Static equipment with a level gate is activated only once its level requirement is
            // met.
            if (equipmentInfo != null && equipmentInfo.isStatic && showAtLevel > 0)
            {
                gameObject.SetActive(equipmentInfo.meetsLevelRequirement);
            }
        }

        /// <summary>
        /// Computes the transform for a placement without applying it. The shift is rotated by the
        /// heading angle, and additionalRotation is added only to the returned rotation.
        /// </summary>
        public void GetLocalPositionForPlacement(EquipmentPlacement placement, out Vector3 position, out Quaternion rotation)
        {
            int heading = placement.GetHeadingDegrees(wallMounted);
            Quaternion q = Quaternion.Euler(0f, heading, 0f);
            position = roomConductor.coordsMapper.AlignPositionFromRoomCooordinates(placement.Position, size.GetOrientedSize(placement.Heading), q * shift);
            rotation = Quaternion.Euler(0f, heading + additionalRotation, 0f);
        }

        /// <summary>
        /// In edit mode, the chosen object starts editing and every other object ends it. Each
        /// one's marker and carpet are coloured and layered as active or inactive. Leaving edit
        /// mode commits this object if it was being edited and hides its marker.
        /// </summary>
        void IEquipmentActor.SetEditMode(bool editMode, bool editThisObject)
        {
            if (editMode)
            {
                if (editThisObject)
                {
                    StartEditMode();
                }
                else
                {
                    EndEditMode();
                }

                ToggleSelectionMarker(true, editThisObject ? actorSettings.activeSelection : actorSettings.inactiveSelection, editThisObject ? actorSettings.selectionActiveLayer : actorSettings.selectionNormalLayer, editThisObject);

                if (carpet != null)
                {
                    carpet.SetSpriteRenderersSortingLayer(editThisObject ? actorSettings.carpetsActiveLayer : actorSettings.carpetsNormalLayer);
                }
            }
            else // normal mode.
            {
                if (editingThisEquipment)
                    EndEditMode();

                ToggleSelectionMarker(false, actorSettings.activeSelection, actorSettings.selectionNormalLayer);

                if (carpet != null)
                {
                    carpet.SetSpriteRenderersSortingLayer(actorSettings.carpetsNormalLayer);
                }
            }
        }

        /// <summary>
        /// Stops any pending impostor switch and drives the animator with the selected animation
        /// and speed. It then shows the main model if an animation is selected, or the impostor
        /// otherwise. The shadow is tinted as in use, and the working point for the tier is
        /// returned.
        /// </summary>
        NavigationPoint IEquipmentActor.StartUsingEquipment(Transform characterTransform, int exerciseTier)
        {
            workingCharacterTransform = characterTransform;
            workingCharacterExerciseTier = exerciseTier;

            if (animator != null)
            {
                if (switchToImpostorJob != null)
                {
                    StopCoroutine(switchToImpostorJob);
                    switchToImpostorJob = null;
                }

                bool showMainModel = (selectedEquipmentAnimation >= 0);

                // The animator is enabled before writing so the speed reset and selector take
                // effect. If no animation is selected and the actor is not always animated, it is
                // disabled again.
                animator.enabled = true;
                ChangeExerciseSpeed(1f);
                animator.SetInteger(SharedDataProvider.animationSelectorParameterHash, selectedEquipmentAnimation);
                if (!alwaysAnimated && !showMainModel) animator.enabled = false;
                animator.speed = animationSpeed;

                if (impostorMeshRenderer != null )
                {
                    mainMeshRenderer.enabled = showMainModel;
                    impostorMeshRenderer.enabled = !showMainModel;

                    currentMeshRenderer = (showMainModel ? mainMeshRenderer : impostorMeshRenderer);
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.SetPropertyBlock(shadowUsingMPB);
            }

            return GetWorkingPoint(exerciseTier);
        }

        /// <summary>
        /// Clears the selector and speed, then starts a fresh countdown that swaps to the impostor
        /// after impostorCooldownTime. The shadow is set back to its idle tint.
        /// </summary>
        void IEquipmentActor.StopUsingEquipment()
        {
            workingCharacterTransform = null;
            lastClosestApproachingPoint = null;

            if (animator != null)
            {
                animator.SetInteger(SharedDataProvider.animationSelectorParameterHash, -1);
                animator.speed = 1f;
                if (impostorMeshRenderer != null)
                {
                    if (switchToImpostorJob != null)
                    {
                        StopCoroutine(switchToImpostorJob);
                        switchToImpostorJob = null;
                    }
                    switchToImpostorJob = SwitchToImpostorJob();
                    StartCoroutine(switchToImpostorJob);
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.SetPropertyBlock(shadowNormalMPB);
            }
        }

        void IEquipmentActor.SetRepairMode(bool repair)
        {
            ShowRepairOrUnlockMarker(repair);
        }

        /// <summary>
        /// Unlocking restores the normal materials and hides the locked marker.
        /// </summary>
        void IEquipmentActor.StartedUnlocking()
        {
            SetLockedEquipmentMaterials(false);
            ShowRepairOrUnlockMarker(false);
        }

        /// <summary>
        /// Shows the marker in the wrong-placement colour only if it is not already visible, then
        /// applies the wrong-placement materials. Only one reset job runs at a time, so a repeated
        /// call does not extend the timer.
        /// </summary>
        void IEquipmentActor.SetWrongPlacementHighlight(float resetTime)
        {
            if (selectionMarker != null)
            {
                if (!selectionMarker.activeSelf)
                {
                    ToggleSelectionMarker(true, actorSettings.wrongPlacement, actorSettings.selectionNormalLayer);
                }
            }

            SetWrongPlacementMaterials(true);

            if (wrongPlacementHighlightJob == null)
            {
                wrongPlacementHighlightJob = WrongPlacementHighlightJob(resetTime);
                StartCoroutine(wrongPlacementHighlightJob);
            }
        }

        /// <summary>
        /// The search radius is the footprint diagonal; for example, a converted size of (2,1)
        /// gives √5 ≈ 2.24. Leaving points are tried first, keeping their own rotation. Approach
        /// points come next, facing away from them. The last resort is a NavMesh position near the
        /// centre, using the actor's rotation.
        /// </summary>
        NavigationPoint IEquipmentActor.GetLeavingPoint(Vector3 fromPosition, int areaMask)
        {
            Vector2 cell2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            // A diagonal has the same length at any heading, so the unrotated size works here.
            float maxSearchDistance = Mathf.Sqrt(cell2D.x * cell2D.x + cell2D.y * cell2D.y);

            Vector3 candidateHitPosition;

            if (leavingPoints != null && leavingPoints.Length > 0)
            {
                Transform leavingClosest = GetClosestTransformPoint(leavingPoints, fromPosition, maxSearchDistance, areaMask, out candidateHitPosition);
                if (leavingClosest != null)
                {
                    return new NavigationPoint(candidateHitPosition, leavingClosest.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            if (approachingPoints != null && approachingPoints.Length > 0)
            {
                Transform approachClosest = GetClosestTransformPoint(approachingPoints, fromPosition, maxSearchDistance, areaMask, out candidateHitPosition);
                if (approachClosest != null)
                {
                    return new NavigationPoint(candidateHitPosition, UnityEngine.Quaternion.LookRotation(-approachClosest.forward), exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            Vector3 closestPerimeterPosition = transform.position;
            NavMeshHit navMeshHit;
            if (NavMesh.SamplePosition(transform.position, out navMeshHit, maxSearchDistance, areaMask))
            {
                closestPerimeterPosition = navMeshHit.position;
            }
            return new NavigationPoint(closestPerimeterPosition, transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
        }

        /// <summary>
        /// With a positive tier and more than one working point, the character goes straight to
        /// that tier's working point, snapped to the NavMesh when sampling succeeds. Otherwise the
        /// nearest approach point is used, or failing that the nearest footprint edge facing
        /// outward. The result is cached in lastClosestApproachingPoint.
        /// </summary>
        NavigationPoint IEquipmentActor.GetClosestApproachingPoint(Vector3 fromPosition, int areaMask, int exerciseTier)
        {
            Vector2 cell2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            float maxSearchDistance = Mathf.Sqrt(cell2D.x * cell2D.x + cell2D.y * cell2D.y);

            if ((exerciseTier > 0) && (workingPoints != null) && (workingPoints.Length > 1))
            {
                NavigationPoint workingPoint = GetWorkingPoint(exerciseTier);
                NavMeshHit navMeshHit;
                if (NavMesh.SamplePosition(workingPoint.position, out navMeshHit, maxSearchDistance, areaMask))
                {
                    workingPoint.position = navMeshHit.position;
                }

                lastClosestApproachingPoint = workingPoint;
                return workingPoint;
            }
            else
            {
                Vector3 candidateHitPosition;

                if (approachingPoints != null && approachingPoints.Length > 0)
                {
                    // Pre-sorted by distance from the caller, because GetClosestTransformPoint
                    // stops at the first point within one cell of the NavMesh.
                    Transform closest = GetClosestTransformPoint(approachingPoints.OrderBy(p => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchDistance, areaMask, out candidateHitPosition);
                    if (closest != null)
                    {
                        lastClosestApproachingPoint = new NavigationPoint(candidateHitPosition, closest.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                        return lastClosestApproachingPoint.Value;
                    }
                }

                Vector3 closestPerimeterPosition = GetClosestPerimeterPosition(fromPosition);
                NavMeshHit navMeshHit;
                if (NavMesh.SamplePosition(closestPerimeterPosition, out navMeshHit, maxSearchDistance, areaMask))
                {
                    closestPerimeterPosition = navMeshHit.position;
                }

                // Faces outward along the line from the actor's centre to the perimeter point.
                Quaternion closestPerimeterRotation = Quaternion.LookRotation((closestPerimeterPosition - transform.position).normalized, Vector3.up);

                lastClosestApproachingPoint = new NavigationPoint(closestPerimeterPosition, closestPerimeterRotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                return lastClosestApproachingPoint.Value;
            }
        }

        /// <summary>
        /// Tries child points named with the given prefix first, then approach points, then the
        /// nearest footprint edge. Only the approach-point result updates the cached approach
        /// point.
        /// </summary>
        NavigationPoint IEquipmentActor.GetClosestNavigationPoint(Vector3 fromPosition, int areaMask, string namePrefix)
        {
            Vector2 cell2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            float maxSearchDistance = Mathf.Sqrt(cell2D.x * cell2D.x + cell2D.y * cell2D.y);

            Vector3 candidateHitPosition;

            var namedPoints = transform.GetChildsWithNamePrefix(namePrefix);
            if (namedPoints != null)
            {
                Transform closest = GetClosestTransformPoint(namedPoints.OrderBy(p => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchDistance, areaMask, out candidateHitPosition);
                if (closest != null)
                {
                    return new NavigationPoint(candidateHitPosition, closest.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            if (approachingPoints != null && approachingPoints.Length > 0)
            {
                Transform closest = GetClosestTransformPoint(approachingPoints.OrderBy(p => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchDistance, areaMask, out candidateHitPosition);
                if (closest != null)
                {
                    lastClosestApproachingPoint = new NavigationPoint(candidateHitPosition, closest.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                    return lastClosestApproachingPoint.Value;
                }
            }

            Vector3 closestPerimeterPosition = GetClosestPerimeterPosition(fromPosition);
            NavMeshHit navMeshHit;
            if (NavMesh.SamplePosition(closestPerimeterPosition, out navMeshHit, maxSearchDistance, areaMask))
            {
                closestPerimeterPosition = navMeshHit.position;
            }

            Quaternion closestPerimeterRotation = UnityEngine.Quaternion.LookRotation((closestPerimeterPosition - transform.position).normalized, Vector3.up);
            return new NavigationPoint(closestPerimeterPosition, closestPerimeterRotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
        }

        NavigationPoint? IEquipmentActor.GetLastClosestApproachingPoint()
        {
            return lastClosestApproachingPoint;
        }

        /// <summary>
        /// A speed of exactly 1 is written at once. Any other value is tweened over one second from
        /// the animator's current value.
        /// </summary>
        public void ChangeExerciseSpeed(float speed)
        {
            if(animator)
            {
                string key = "ExerciseSpeed";

                if (speed.Equals(1f))
                {
                    animator.SetFloat(key, 1f);
                }
                else
                {
                    float initial = animator.GetFloat(key);
                    DOTween.To(() => initial, value => animator.SetFloat(key, value), speed, 1f);
                }
            }
        }
        #endregion

        #region IEquipmentActorEvents implementation
        /// <summary>
        /// Both assembly events show the impostor, hide the main model and the marker, and then
        /// forward the event to handlers on the impostor.
        /// </summary>
        void IEquipmentActorEvents.OnAssemblyStarted()
        {
            ShowDeliveryImpostor(true);
            ShowRepairOrUnlockMarker(false);
            HideMainModel();
            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (target, eventData) => target.OnAssemblyStarted());
            }
        }

        void IEquipmentActorEvents.OnAssemblyComplete()
        {
            ShowDeliveryImpostor(true);
            ShowRepairOrUnlockMarker(false);
            HideMainModel();
            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (target, eventData) => target.OnAssemblyComplete());
            }
        }

        /// <summary>
        /// Destroys the impostor and brings back the model that is currently selected, which may be
        /// the impostor renderer.
        /// </summary>
        void IEquipmentActorEvents.OnAssemblyCompleteConfirmed()
        {
            CleanupDeliveryImpostor();
            ShowRepairOrUnlockMarker(false);
            ShowMainModel();
            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (target, eventData) => target.OnAssemblyCompleteConfirmed());
            }
        }

        /// <summary>
        /// Plays one scale ping and one jump, each going out and back once. It is skipped while the
        /// object is already being tweened.
        /// </summary>
        void IEquipmentActorEvents.OnUpgraded(UpgradeEventData eventData)
        {
            if (!LeanTween.isTweening(gameObject))
            {
                LeanTween.scale(gameObject, actorSettings.upgradePingScale, actorSettings.upgradePingTime).setEase(actorSettings.upgradePingEaseType).setLoopPingPong(1);
                LeanTween.moveLocal(gameObject, gameObject.transform.localPosition + actorSettings.upgradePingJump, actorSettings.upgradePingJumpTime).setEase(actorSettings.upgradePingJumpEaseType).setLoopPingPong(1);
            }
        }
        #endregion

        #region IEventSystemHandler implementation
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = useDragThreshold;
        }

        /// <summary>
        /// Does nothing until some caller has created dragEvent through the interface property.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (dragEvent != null)
            {
                dragEvent.Invoke(id, eventData);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The impostor takes over the main model's visibility, so a hidden model stays hidden. The
        /// field is cleared at the end so later calls know no countdown is pending.
        /// </summary>
        private IEnumerator SwitchToImpostorJob()
        {
            yield return new WaitForSeconds(impostorCooldownTime);

            animator.enabled = false;
            impostorMeshRenderer.enabled = mainMeshRenderer.enabled;
            mainMeshRenderer.enabled = false;
            currentMeshRenderer = impostorMeshRenderer;

            switchToImpostorJob = null;
        }

        /// <summary>
        /// A reset time of zero or less clears the highlight on the next frame.
        /// </summary>
        private IEnumerator WrongPlacementHighlightJob(float resetTime)
        {
            if (resetTime > 0f)
                yield return new WaitForSeconds(resetTime);
            else
                yield return null;

            CancelWrongPlacementHighlight();
        }

        /// <summary>
        /// Hides the marker if it is visible and restores the materials. The coroutine itself is
        /// not stopped; clearing the field makes a later call from it do nothing.
        /// </summary>
        private void CancelWrongPlacementHighlight()
        {
            if (wrongPlacementHighlightJob != null)
            {
                if (selectionMarker != null)
                {
                    if (selectionMarker.activeSelf)
                    {
                        ToggleSelectionMarker(false, actorSettings.activeSelection, actorSettings.selectionNormalLayer);
                    }
                }

                SetWrongPlacementMaterials(false);
                wrongPlacementHighlightJob = null;
            }
        }

        /// <summary>
        /// Tier 1 maps to the first working point, and the index is clamped. With three points,
        /// tier 5 gives index 2 and tier 0 gives index 0. Without working points, the actor's own
        /// transform is used.
        /// </summary>
        private NavigationPoint GetWorkingPoint(int exerciseTier)
        {
            if (workingPoints != null && workingPoints.Length > 0)
            {
                Transform workingPoint = workingPoints[Mathf.Clamp(exerciseTier - 1, 0, workingPoints.Length - 1)];
                return new NavigationPoint(workingPoint.transform.position, workingPoint.transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
            }
            else
                return new NavigationPoint(transform.position, transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
        }

        /// <summary>
        /// Samples each point onto the NavMesh within the radius and keeps the one whose sample
        /// lies closest to its point. It stops early at the first sample within one cell, so the
        /// order of points matters. Returns null, with a zero hit position, when no point samples.
        /// </summary>
        private Transform GetClosestTransformPoint(IEnumerable<Transform> points, Vector3 fromPosition, float maxSearchDistance, int areaMask, out Vector3 candidateHitPosition)
        {
            candidateHitPosition = new Vector3();
            float minDistance = float.MaxValue;
            Transform transformResult = null;

            if (points != null)
            {
                foreach (Transform point in points)
                {
                    NavMeshHit navMeshHit;
                    if (NavMesh.SamplePosition(point.position, out navMeshHit, maxSearchDistance, areaMask))
                    {
                        if (navMeshHit.distance < minDistance)
                        {
                            transformResult = point;
                            candidateHitPosition = navMeshHit.position;
                            if (navMeshHit.distance <= roomConductor.coordsMapper.cellSize)
                            {
                                // Short circuit: we have found one which is within one cell size.
                                break;
                            }
                        }
                    }
                }
            }

            return transformResult;
        }

        /// <summary>
        /// Clamps the caller's x and z into the world rectangle of the committed footprint; y stays
        /// at the actor's height. Example: a footprint spanning x 2–4 with a caller at x 6 gives x
        /// 4. A caller inside the footprint keeps its own x and z.
        /// </summary>
        private Vector3 GetClosestPerimeterPosition(Vector3 fromPosition)
        {
            Vector3 result = transform.position;

            Vector3 p1 = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(placement.Position);
            Vector3 p2 = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(placement.Position + orientedSize);

            Vector3 absP1 = roomConductor.roomObject.transform.position + p1;
            Vector3 absP2 = roomConductor.roomObject.transform.position + p2;
            float xMax = (absP1.x < absP2.x ? absP2.x : absP1.x);
            float xMin = (absP1.x < absP2.x ? absP1.x : absP2.x);
            float zMax = (absP1.z < absP2.z ? absP2.z : absP1.z);
            float zMin = (absP1.z < absP2.z ? absP1.z : absP2.z);
            result.x = Math.Max(xMin, Math.Min(fromPosition.x, xMax));
            result.z = Math.Max(zMin, Math.Min(fromPosition.z, zMax));

            return result;
        }

        /// <summary>
        /// For editable equipment, frees its cells and disables its obstacles. It then attaches the
        /// shared movement marker and checks the current spot. The check runs before
        /// editingThisEquipment is set, so it sees the committed placement. The edit flag is set
        /// even when the equipment is not editable.
        /// </summary>
        private void StartEditMode()
        {
            CancelWrongPlacementHighlight();

            if (editingThisEquipment)
            {
                return;
            }

            if (editable)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                SetObstaclesState(false);

                EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                if (marker != null && size2D != Vector2.zero)
                {
                    marker.transform.SetParent(transform, false);
                    marker.UpdateSize(size2D, placement.Heading, additionalRotation);
                    marker.UpdateState(placement, size, roomConductor.RoomSize, wallMounted);
                    marker.gameObject.SetActive(true);
                }

                placementState = roomConductor.CheckOccupationMap(this, true);
                SetWrongPlacementMaterials(!placementState.IsValid);
                pendingPlacement = placement;
            }
            editingThisEquipment = true;
        }

        /// <summary>
        /// While the flag is still set, the pending placement is checked. It is committed if valid,
        /// otherwise rolled back. The result is then re-added to the map, with pending and
        /// committed placements now equal. With destroying set, this step and the event are
        /// skipped.
        /// </summary>
        private void EndEditMode(bool destroying = false)
        {
            if (!editingThisEquipment)
            {
                return;
            }

            if (!destroying && editable)
            {
                if (roomConductor.CheckOccupationMap(this, true).IsValid)
                {
                    placement = pendingPlacement;
                }
                else
                {
                    pendingPlacement = placement;
                }

                UpdateLocalTransform(placement);

                placementState = roomConductor.AddEquipmentToOccupationMap(this);
                SetWrongPlacementMaterials(!placementState.IsValid);
                SetObstaclesState(true);
            }

            if (editable)
            {
                EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                if (marker != null)
                {
                    // The shared marker is detached and hidden so other actors can take it over.
                    marker.transform.SetParent(null, false);
                    marker.gameObject.SetActive(false);
                }
            }

            editingThisEquipment = false;

            if (destroying)
            {
                return;
            }

            if (placementState.IsValid)
            {
                onEquipmentActorPlacementUpdated?.Invoke(id, placement);
            }
        }

        /// <summary>
        /// Fields are cleared before destruction. DestroyImmediate is used because this also runs
        /// from OnDestroy, including in the editor.
        /// </summary>
        private void CleanupCarpetAndSelection()
        {
            if (carpet != null)
            {
                GameObject c = carpet;
                carpet = null;

                c.transform.SetParent(null);
                DestroyImmediate(c);
            }

            if (selectionMarker == null)
            {
                return;
            }

            GameObject m = selectionMarker;
            selectionMarker = null;

            m.transform.SetParent(null);
            DestroyImmediate(m);
        }

        /// <summary>
        /// Each helper is created only once. The selection marker starts visible only in the editor
        /// outside play mode.
        /// </summary>
        private void InstantiateCarpetAndSelection()
        {
            if (carpet == null && carpetPrefab != null)
            {
                carpet = Instantiate(carpetPrefab);
                carpet.transform.SetParent(transform, false);
                carpet.SetSpriteRenderersSortingLayer(actorSettings.carpetsNormalLayer);
            }

            if (selectionMarker == null && selectionPrefab != null)
            {
                selectionMarker = Instantiate(selectionPrefab);
                selectionMarker.SetActive(Application.isEditor && !Application.isPlaying);
                selectionMarker.transform.SetParent(transform, false);
            }

            UpdateCarpetAndSelectionMarkerTransform();
        }

        private void ShowRepairOrUnlockMarker(bool show)
        {
            if (repairOrLockedMarkerInstance != null)
            {
                repairOrLockedMarkerInstance.SetActive(show);
            }
        }
        private void ShowDeliveryImpostor(bool show)
        {
            if (deliveryImpostorInstance != null)
            {
                deliveryImpostorInstance.SetActive(show);
            }
        }
        private void OnSecondaryPointerClick(PointerEventData eventData)
        {
            pointerClickEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryPointerDown(PointerEventData eventData)
        {
            pointerDownEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryPointerUp(PointerEventData eventData)
        {
            pointerUpEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryDrag(PointerEventData eventData)
        {
            dragEvent?.Invoke(id, eventData);
        }

        /// <summary>
        /// When switched on, the colour and sorting layer are set on every sprite renderer. With
        /// animation, the marker pulses indefinitely and the actor pings once. When switched off,
        /// both sets of tweens are cancelled and their scale is reset to one.
        /// </summary>
        private void ToggleSelectionMarker(bool state, Color color, int sortingLayer, bool animated = false)
        {
            if (selectionMarker != null)
            {
                if (state)
                {
                    SpriteRenderer[] renderers = selectionMarker.GetComponentsInChildren<SpriteRenderer>();
                    if (renderers != null)
                    {
                        foreach (SpriteRenderer renderer in renderers)
                        {
                            renderer.color = color;
                            renderer.sortingLayerID = sortingLayer;
                        }
                    }

                    selectionMarker.SetActive(true);

                    if (animated)
                    {
                        if (!LeanTween.isTweening(selectionMarker))
                        {
                            LeanTween.scale(selectionMarker, actorSettings.selectionMarkerScale, actorSettings.selectionMarkerScaleTime).setEase(actorSettings.selectionMarkerEaseType).setLoopPingPong();
                        }
                    }
                }
                else
                {
                    LeanTween.cancel(selectionMarker);
                    selectionMarker.transform.localScale = Vector3.one;
                    selectionMarker.SetActive(false);
                }
            }

            if (state)
            {
                if (animated)
                {
                    if (!LeanTween.isTweening(gameObject))
                    {
                        LeanTween.scale(gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime).setEase(actorSettings.selectionPingEaseType).setLoopPingPong(1);
                    }
                }
            }
            else
            {
                if (LeanTween.isTweening(gameObject))
                {
                    LeanTween.cancel(gameObject);
                    transform.localScale = Vector3.one;
                }
            }
        }

        private void SetWrongPlacementMaterials(bool set)
        {
            // Only applies when the component and settings exist and a policy tag is configured.
            if (materialsReplacement != null && actorSettings != null && actorSettings.wrongPlacementMaterialPolicyTag != string.Empty)
            {
                if (set)
                {
                    materialsReplacement.ReplaceMaterials(actorSettings.wrongPlacementMaterialPolicyTag, actorSettings.defaultMaterialReplacementPolicy);
                }
                else
                {
                    materialsReplacement.ResetBackMaterials(actorSettings.wrongPlacementMaterialPolicyTag);
                }
            }
        }

        private void SetLockedEquipmentMaterials(bool set)
        {
            // Same pattern as the wrong-placement materials, using the locked-equipment policy
            // tag.
            if (materialsReplacement != null && actorSettings.lockedEquipmentMaterialPolicyTag != string.Empty)
            {
                if (set)
                {
                    materialsReplacement.ReplaceMaterials(actorSettings.lockedEquipmentMaterialPolicyTag, actorSettings.defaultMaterialReplacementPolicy);
                }
                else
                {
                    materialsReplacement.ResetBackMaterials(actorSettings.lockedEquipmentMaterialPolicyTag);
                }
            }
        }

        private void SetObstaclesState(bool enabled)
        {
            if (obstacles != null)
            {
                foreach (NavMeshObstacle o in obstacles)
                {
                    o.enabled = enabled;
                }
            }
        }

        /// <summary>
        /// Does nothing without a room conductor. Otherwise it moves the transform, then the
        /// working character and the carpet and marker with it.
        /// </summary>
        private void UpdateLocalTransform(EquipmentPlacement placement)
        {
            if (roomConductor != null)
            {
                Vector3 newPosition;
                Quaternion newRotation;
                GetLocalPositionForPlacement(placement, out newPosition, out newRotation);

                transform.localPosition = newPosition;
                transform.localRotation = newRotation;

                if (workingCharacterTransform != null)
                {
                    NavigationPoint wp = GetWorkingPoint(workingCharacterExerciseTier);
                    workingCharacterTransform.position = wp.position;
                    workingCharacterTransform.rotation = wp.rotation;
                }
                
                UpdateCarpetAndSelectionMarkerTransform();
            }
        }

        /// <summary>
        /// The carpet and marker are counter-rotated by additionalRotation so they line up with the
        /// grid. The model shift, converted from logic to world space, is taken back out, and their
        /// own shift is added.
        /// </summary>
        private void UpdateCarpetAndSelectionMarkerTransform()
        {
            if (carpet != null || selectionMarker != null)
            {
                Quaternion r = Quaternion.Euler(0f, -additionalRotation, 0f);

                Vector3 v = Vector3.zero;

                if (shift != Vector3.zero)
                {
                    v -= roomConductor.coordsMapper.ConvertPositionFromLogic(r * shift);
                }
                if (carpetAndMarkersShift != Vector3.zero)
                {
                    v += r * carpetAndMarkersShift;
                }

                if (carpet != null)
                {
                    carpet.transform.localRotation = r;
                    carpet.transform.localPosition = v;
                }
                if (selectionMarker != null)
                {
                    selectionMarker.transform.localRotation = r;
                    selectionMarker.transform.localPosition = v;
                }
            }
        }

        /// <summary>
        /// Created once, parented to the actor at its origin, and left inactive until shown.
        /// </summary>
        private void InstantiateDeliveryImpostor()
        {
            if (deliveryImpostorPrefab != null && deliveryImpostorInstance == null)
            {
                deliveryImpostorInstance = Instantiate(deliveryImpostorPrefab);
                deliveryImpostorInstance.transform.SetParent(transform, false);
                deliveryImpostorInstance.transform.localPosition = Vector3.zero;
                deliveryImpostorInstance.SetActive(false);
            }
        }

        /// <summary>
        /// Created once, parented to the actor at its origin, and left inactive until shown.
        /// </summary>
        private void InstantiateRepairMarker()
        {
            if (repairOrLockedMarkerPrefab != null && repairOrLockedMarkerInstance == null)
            {
                repairOrLockedMarkerInstance = Instantiate(repairOrLockedMarkerPrefab);
                repairOrLockedMarkerInstance.transform.SetParent(transform, false);
                repairOrLockedMarkerInstance.transform.localPosition = Vector3.zero;
                repairOrLockedMarkerInstance.SetActive(false);
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame. The field is cleared immediately so later
        /// checks treat the impostor as gone.
        /// </summary>
        private void CleanupDeliveryImpostor()
        {
            if (deliveryImpostorInstance != null)
            {
                deliveryImpostorInstance.transform.SetParent(null);
                Destroy(deliveryImpostorInstance);
                deliveryImpostorInstance = null;
            }
        }

        /// <summary>
        /// Disables both the current and main renderers, all tagged auxiliary renderers and the
        /// shadow object.
        /// </summary>
        private void HideMainModel()
        {
            currentMeshRenderer.enabled = false;
            mainMeshRenderer.enabled = false;
            if (auxRenderers != null)
            {
                foreach(Renderer r in auxRenderers)
                {
                    r.enabled = false;
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Enables only the current renderer, which may be the impostor, together with the
        /// auxiliary renderers and the shadow.
        /// </summary>
        private void ShowMainModel()
        {
            currentMeshRenderer.enabled = true;
            if (auxRenderers != null)
            {
                foreach (Renderer r in auxRenderers)
                {
                    r.enabled = true;
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.gameObject.SetActive(true);
            }
        }

        private void UpdateVisibility()
        {
            if (equipmentInfo != null && equipmentInfo.estateType.itemType != GalraLio.MyGym.Data.Estate.EstateType.Subtype.Door)
            {
                // In Hidden display mode the item is moved to the Hidden layer. Otherwise it goes
                // back to the layer it started on. Only children that were on the root's previous
                // layer are changed, so children on other layers keep their own layers. Doors are
                // excluded.
                int targetLayer = displayMode == DisplayMode.Hidden ? LayerMask.NameToLayer("Hidden") : originalLayer;
                // Read before the root changes, so children are matched against the root's
                // previous layer.
                int currentLayer = gameObject.layer;

                gameObject.layer = targetLayer;

                foreach (Transform t in transform)
                {
                    if (t.gameObject.layer == currentLayer)
                    {
                        t.SetLayerRecursive(targetLayer);
                    }
                }
            }
        }
        #endregion
    }
}
