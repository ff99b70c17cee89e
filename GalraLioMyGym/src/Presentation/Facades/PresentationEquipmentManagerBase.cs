/*
 * Keeps the on-screen equipment actors in step with the estate logic. Logic requests create, bind,
 * destroy and animate actors, which are held in one dictionary keyed by equipment id and shared
 * with other code through IEquipmentInteractionProvider. Clicks on an actor become selection
 * requests to the logic rather than selecting directly, and OnSetSelectionEvent then applies a
 * selection or deselection by moving the camera, playing a sound and raising events. Placement
 * changes reported by actors flow back to the logic, and room activation and player level-ups
 * reach each registered actor. Static equipment placed in room scenes is found by
 * GetStaticEquipmentList, which has to fill its cache before BindStaticEquipmentRequest can attach
 * to any of it.
 */
#region REFERENCES

using System;
using System.Linq;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using Sound = GalraLio.MyGym.View.Sound;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;

#endregion

namespace GalraLio.MyGym.Presentation.Facades
{
    //---------------------------------------------------------------------
    public abstract class PresentationEquipmentManagerBase
        : BasePresenter<IPresentationEquipmentManager, Logic.Estate.Facade.IEquipmentManager>,
          IPresentationEquipmentManager,
          IEquipmentInteractionProvider,
          IEquipmentActorSharedDataProvider
    {
        //-------------------------------------------------------------
        #region Constants

        protected static readonly int initialActorsCapacity = 128;
        /// <summary>
        /// Both capacities only size the collections up front; more entries still fit.
        /// </summary>
        protected static readonly int initialStaticEquipmentCapacity = 64;

        /// <summary>
        /// Formats the GameObject name from the equipment id and trimmed name id. For example, id
        /// 12 with a name id of "{bench}" gives "E:12 bench".
        /// </summary>
        protected static readonly string nameFormatString = "E:{0} {1}";
        /// <summary>
        /// Trim strips these characters from both ends of the name id only, never from its middle.
        /// </summary>
        protected static readonly char[] nameTrimChars = {'\"', '\'', '{', '}', '(', ')'};

        #endregion


        //-------------------------------------------------------------
        #region Fields

        [Header("Actors prefabs")]
        [InspectorHelpers.ReorderableList(LabelsEnumType = typeof (EstateType.Subtype))]
        public CustomAssets.Lists.GameObjectsList[] prefabsList;

        /// <summary>
        /// Awake hashes this name once, and the hash is what actors read through
        /// IEquipmentActorSharedDataProvider.
        /// </summary>
        [Header("Animation")]
        [Tooltip("Animator Controller parameter name to set to index of animation that must be played on animated equipment")]
        public string animationSelectorParameter;

        /// <summary>
        /// Both arrays are searched by actor size and wall mounting when an actor is initialised.
        /// Delivery takes the first range match; repair needs an exact size match.
        /// </summary>
        [Header("Equipment delivery & repair")]
        [InspectorHelpers.ReorderableList]
        public DeliveryPrefab[] deliveryPrefabs;
        [InspectorHelpers.ReorderableList]
        public RepairPrefab[] repairPrefabs;

        /// <summary>
        /// ShowHintOverheadUIIcon uses hintTextIconPrefab; derived classes can use the other icon
        /// prefabs through UpdateOverheadUI.
        /// </summary>
        [Header("Overhead UI")]
        public SingleActionIcon equipmentOverheadIconPrefab;
        public HintTextIcon hintTextIconPrefab;
        public HintTextIcon hintStyleTextIconPrefab;

        [SerializeField, EditorAssigned] protected FixedEquipIcon fixedEquipIconPrefab;

        /// <summary>
        /// The same settings instance is passed to every actor's Init.
        /// </summary>
        [Header("Actor customization")]
        public EquipmentActorSettings actorSettings = new EquipmentActorSettings();

        /// <summary>
        /// Holds every created or bound actor by its estate-wide id. The ContainsKey guards in the
        /// create and bind requests keep Add from throwing on a repeated id.
        /// </summary>
        protected Dictionary<int, IEquipmentActor> actors = new Dictionary<int, IEquipmentActor>(initialActorsCapacity);
        /// <summary>
        /// Set when a selection is applied and cleared on deselection only if the deselected actor
        /// is this one.
        /// </summary>
        protected IEquipmentActor selectedActor;
        /// <summary>
        /// Stays null until GetStaticEquipmentList finds at least one unbound scene actor. Until
        /// then, BindStaticEquipmentRequest does nothing.
        /// </summary>
        protected Dictionary<StaticEquipmentID, IEquipmentActor> staticEquipment;

        /// <summary>
        /// Remains 0 when the parameter name is null or empty, because Awake then skips hashing.
        /// </summary>
        protected int animationSelectorParameterHash;

        [Inject] public CoreInteraction.IInteractionHubReceiver InteractionHub { get; set; }

        /// <summary>
        /// Refreshed with FindObjectOfType on every selection instead of being cached once.
        /// </summary>
        protected CameraController cameraController;

        #endregion


        //-------------------------------------------------------------
        #region Properties

        public virtual EquipmentMovementMarker movementMarker => null;

        /// <summary>
        /// Explicit implementation, so actors read the hash through the interface without the field
        /// being public.
        /// </summary>
        int IEquipmentActorSharedDataProvider.animationSelectorParameterHash => animationSelectorParameterHash;

        #region IEquipmentInteractionProvider interface implementation

        /// <summary>
        /// Reads the selection from the logic, so it reflects what the logic accepted rather than
        /// what was clicked.
        /// </summary>
        int IEquipmentInteractionProvider.selectedEquipmentId => logic.selectedEquipmentId;

        /// <summary>
        /// Exposes the live dictionary, so callers see actors added or removed later.
        /// </summary>
        IDictionary<int, IEquipmentActor> IEquipmentInteractionProvider.Equipment => actors;

        #endregion

        #endregion


        //-------------------------------------------------------------
        #region Events

        public event EquipmentPlacementUpdated onEquipmentPlacementUpdated;
        /// <summary>
        /// Raised from SendEquipmentSelectedEvent and SendEquipmentDeselectedEvent, and from
        /// DestroyEquipmentRequest for destroyed ids.
        /// </summary>
        public event OnEquipmentSelected onEquipmentSelected;
        public event OnEquipmentDeselected onEquipmentDeselected;
        public event OnEquipmentDestroyed onEquipmentDestroyed;

        #endregion Events

        //-------------------------------------------------------------
        #region MonoBehaviour methods

        //-------------------------------
        protected override void Awake()
        {
            // Base setup runs first, because the interaction providers used below are read after
            // it.
            base.Awake();

            // Subscriptions made here are removed in OnDestroy in the same pairs, so a destroyed
            // presenter keeps no handlers on the providers.
            if (animationSelectorParameter != null && animationSelectorParameter != String.Empty)
                animationSelectorParameterHash = Animator.StringToHash(animationSelectorParameter);

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            }

            if (playerProfileInteractionProvider != null)
            {
                playerProfileInteractionProvider.onLevelUp += OnLevelUp;
            }
        }

        //-------------------------------
        protected override void Start()
        {
            base.Start();

            // Registers this instance with the binder as IEquipmentInteractionProvider in Start,
            // after Awake has finished setting up.
            Binder.Bind<IEquipmentInteractionProvider>().To(this);
        }

        //-------------------------------
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            }

            if (playerProfileInteractionProvider != null)
            {
                playerProfileInteractionProvider.onLevelUp -= OnLevelUp;
            }
        }

        #endregion


        //-------------------------------------------------------------
        #region IEquipmentManager interface implementation

        //-------------------------------
        public void CreateEquipmentRequest(int id, IEquipmentInfo equipmentInfo)
        {
            // Actor id is out of scope, unique among all estate
            if (!actors.ContainsKey(id))
            {
                // A type with no prefab is logged and skipped, so no actor exists for that id.
                GameObject prefab = FindPrefab(equipmentInfo);
                if (prefab == null)
                {
                    Debug.LogWarningFormat("Unsupported equipment type '{0}' for actor id: {1}", equipmentInfo.estateType.itemType, id);
                    return;
                }

                // Instantiate prefab...
                var clone = Instantiate(prefab);
                if (clone != null)
                {
                    // A prefab without an IEquipmentActor component leaves the clone in the scene,
                    // but no actor is registered for it.
                    var equipmentActor = clone.GetComponent<IEquipmentActor>();
                    if (equipmentActor != null)
                    {
                        // Init actor...
                        var roomView = clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());
                        // Renames the clone with nameFormatString.
                        clone.name = string.Format(nameFormatString, id, equipmentInfo.estateType.locNameId.Trim(nameTrimChars));
                        // Adds the click listener that turns clicks into selection requests when
                        // the actor is selectable.
                        SetActorEventHandlers(equipmentActor, false, false);

                        // A missing repair prefab is only reported for Gadget and Sport types.
                        // Other types are initialised with null without a warning.
                        GameObject repairModePrefab = SelectRepairPrefab(equipmentActor.size, equipmentActor.wallMounted);
                        if (repairModePrefab == null && ((equipmentInfo.estateType.itemType == EstateType.Subtype.Gadget) || (equipmentInfo.estateType.itemType == EstateType.Subtype.Sport)))
                        {
                            Debug.LogWarningFormat("There is no repair prefab for equipment '{0}' of size {1} (wall equipment: {2}).", equipmentInfo.estateType.locNameId, equipmentActor.size, equipmentActor.wallMounted);
                        }

                        equipmentActor.Init(
                            this,
                            id,
                            equipmentInfo,
                            roomView.RoomConductor,
                            roomView.ActorsDisplayMode,
                            SelectDeliveryPrefab(equipmentActor.size, equipmentActor.wallMounted),
                            repairModePrefab,
                            actorSettings);

                        EquipmentPlacement placement = equipmentInfo.placement;
                        // A stored placement that is invalid falls back to the room's free-space
                        // search. If that also fails, the actor is put at the room origin with
                        // rotation 0.
                        if (!placement.Position.IsValid)
                        {
                            placement = roomView.FindFreeSpaceForEquipment(equipmentActor, FindPlacementOptions.None);

                            if (!placement.Position.IsValid)
                            {
                                Debug.LogWarning($"Invalid placement: {placement} even after re-arranging. Resetting to zero!");
                                placement = new EquipmentPlacement(RoomCoordinates.Zero, 0);
                            }
                        }

                        // Subscribes before SetPlacement, so any placement update the actor raises
                        // while it is being placed is already forwarded to the logic.
                        equipmentActor.onEquipmentActorPlacementUpdated += OnEquipmentActorPlacementUpdated;

                        equipmentActor.SetPlacement(placement);

                        // Registered only after Init and placement, so lookups by id never return
                        // a half-initialised actor.
                        actors.Add(id, equipmentActor);

                        // Show overhead UI icon if there's something to show...
                        UpdateOverheadUI(equipmentActor);

                        // Equipment that is already assembled gets OnAssemblyComplete straight
                        // away. Unity's ExecuteEvents calls it on each IEquipmentActorEvents
                        // component of the actor's GameObject.
                        if (equipmentInfo.state == EquipmentState.AssemblyComplete)
                        {
                            ExecuteEvents.Execute<IEquipmentActorEvents>(equipmentActor.gameObject, null, delegate(IEquipmentActorEvents target, BaseEventData eventData) { target.OnAssemblyComplete(); });
                        }
                    }
                }
            }
        }

        //-------------------------
        /// <summary>
        /// Non-destructive creation.
        /// </summary>
        /// <param name="staticEquipmentId"></param>
        /// <param name="equipmentInfo"></param>
        public virtual void BindStaticEquipmentRequest(int id, StaticEquipmentID staticEquipmentId, IEquipmentInfo equipmentInfo)
        {
            // Actor id is out of scope, unique among all estate
            if (!actors.ContainsKey(id))
            {
                // Binds an actor that is already in the scene instead of instantiating one. The
                // lookup key is the StaticEquipmentID built by GetStaticEquipmentList from room
                // type and object name.
                var prefab = FindPrefab(equipmentInfo);

                IEquipmentActor equipmentActor;
                if (staticEquipment != null && staticEquipment.TryGetValue(staticEquipmentId, out equipmentActor))
                {
                    var roomView = clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());

                    // Must be read before Init. An actor whose equipmentInfo is still null has not
                    // been bound before, so the placement handler is attached only on that first
                    // bind and not twice.
                    bool createdAtRuntime = equipmentActor.equipmentInfo == null;

                    SetActorEventHandlers(equipmentActor, false, false);

                    GameObject repairModePrefab = SelectRepairPrefab(equipmentActor.size, equipmentActor.wallMounted);
                    if (repairModePrefab == null && ((equipmentInfo.estateType.itemType == EstateType.Subtype.Gadget) || (equipmentInfo.estateType.itemType == EstateType.Subtype.Sport)))
                    {
                        Debug.LogWarningFormat("There is no repair prefab for static equipment '{0}' of size {1} (wall equipment: {2}).", staticEquipmentId.ToString(), equipmentActor.size, equipmentActor.wallMounted);
                    }

                    equipmentActor.Init(
                        this,
                        id,
                        equipmentInfo,
                        roomView.RoomConductor,
                        roomView.ActorsDisplayMode,
                        SelectDeliveryPrefab(equipmentActor.size, equipmentActor.wallMounted),
                        repairModePrefab,
                        actorSettings);

                    // Uses the stored placement as it is, without the free-space fallback that
                    // runtime-created equipment gets.
                    equipmentActor.SetPlacement(equipmentInfo.placement);

                    if (createdAtRuntime)
                    {
                        equipmentActor.onEquipmentActorPlacementUpdated += OnEquipmentActorPlacementUpdated;
                    }

                    actors.Add(id, equipmentActor);

                    UpdateOverheadUI(equipmentActor);
                }
            }
        }

        //-------------------------------
        public virtual void DestroyEquipmentRequest(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // Static actors are kept registered and are not destroyed; only a warning is
                // logged for them.
                if (!actor.equipmentInfo.isStatic)
                {
                    // The handler is removed before Destroy, so the logic gets no placement
                    // updates from a dying actor.
                    actor.onEquipmentActorPlacementUpdated -= OnEquipmentActorPlacementUpdated;
                    actor.Destroy();
                    actors.Remove(id);
                }
                else
                {
                    Debug.LogWarningFormat("Static equipment cannot be destroyed: {0} (Static id: {1})", id, actor.equipmentInfo.staticEquipmentId);
                }

                onEquipmentDestroyed?.Invoke(id);
            }
            else
            {
                Debug.LogWarningFormat("Invalid equipment actor id: {0}", id);
            }
        }

        //-------------------------------
        public virtual void EquipmentStartExerciseRequest(int id, int exerciseAnimation, float speed)
        {
            // Start and switch write the same two values, so switching only changes the animation
            // index and speed on the running actor.
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                actor.selectedEquipmentAnimation = exerciseAnimation;
                actor.animationSpeed = speed;
            }
        }

        //-------------------------------
        public virtual void EquipmentSwitchExerciseRequest(int id, int exerciseAnimation, float speed)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                actor.selectedEquipmentAnimation = exerciseAnimation;
                actor.animationSpeed = speed;
            }
        }

        //-------------------------------
        public virtual void EquipmentEndExerciseRequest(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // Ending an exercise writes -1 and speed 1, overwriting whatever start or switch
                // set.
                actor.selectedEquipmentAnimation = -1;
                actor.animationSpeed = 1;
            }
        }

        //-------------------------------
        protected internal void OnSetSelectionEvent(int id, bool selected)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                if (selected)
                {
                    // The actor is stored before the overhead UI refresh, so UpdateOverheadUI
                    // overrides already see it as the selected actor.
                    selectedActor = actor;
                    selectedActor.SetSelection(true);
                    UpdateOverheadUI(selectedActor);

                    cameraController = FindObjectOfType<CameraController>();

                    // Unoccupied Sport equipment in delivery is centred on. Any other case except
                    // unoccupied, undelivered Sport equipment is fitted to the viewport.
                    if (actor.equipmentInfo.estateType.itemType == EstateType.Subtype.Sport && !actor.equipmentInfo.isOccupied)
                    {
                        if (actor.equipmentInfo.isInDelivery)
                        {
                            cameraController.CenterCameraOn(actor.position);
                        }
                        else
                        {
                            if (cameraController != null)
                            {
                                var equipOffset = cameraController.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointLeft025.anchorMin);
                            }
                        }
                    }
                    else
                    {
                        cameraController.FitToViewport(actor.position);
                    }

                    // The default window is shown only for unoccupied equipment.
                    if (!actor.equipmentInfo.isOccupied)
                        gui.windows.OnShowDefault();

                    Sound.instance.EquipmentSelect(1f);

                    // Sent last, after camera, windows and sound, so listeners see the selection
                    // already applied.
                    SendEquipmentSelectedEvent(id, actor.equipmentInfo);
                }
                else
                {
                    actor.SetSelection(false);
                    // Only the stored selection is cleared, so deselecting some other actor leaves
                    // selectedActor unchanged. The UI is refreshed before clearing.
                    if (selectedActor != null && (selectedActor == actor))
                    {
                        UpdateOverheadUI(selectedActor);
                        selectedActor = null;
                    }

                    SendEquipmentDeselectedEvent(id);
                }
            }
        }

        //-------------------------------
        protected internal virtual void OnReselectEvent(int id)
        {
        }

        //-------------------------------
        public virtual bool EquipmentStartPreviewModeRequest(IEquipmentInfo equipmentInfo, Action<EquipmentPlacement?> onPreviewComplete)
        {
            return false;
        }

        public virtual void EquipmentEndPreviewModeRequest()
        {
        }

        #region Overhead UI

        /// <summary>
        /// Unknown ids and non-selectable actors are ignored; the logic decides whether the
        /// selection happens.
        /// </summary>
        public virtual void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected)
        {
            if (actors.TryGetValue(equipmentId, out var actor))
            {
                if (actor.selectable)
                {
                    logic.SelectEquipmentRequest(equipmentId);
                }
            }
        }

        public virtual void DeselectEquipmentRequest()
        {
            // InvalidId asks the logic for no selection.
            logic.SelectEquipmentRequest(EquipmentData.InvalidId);
        }

        public virtual void DeselectEquipmentIfSelectedRequest(int equipmentId)
        {
        }

        #endregion

        /// <inheritdoc />
        IEquipmentActor IEquipmentInteractionProvider.GetEquipmentActor(int equipmentId)
        {
            IEquipmentActor actor;
            // Returns null for an unknown id, unlike ActorOf.
            return actors.TryGetValue(equipmentId, out actor) ? actor : null;
        }

        /// <inheritdoc />
        public IEquipmentActor ActorOf(IEquipmentInfo equipment)
        {
            // The indexer throws KeyNotFoundException when the equipment has no actor, so callers
            // must only pass equipment that has already been created or bound.
            return actors[equipment.id];
        }

        /// <inheritdoc />
        public virtual int editingEquipmentId => EquipmentData.InvalidId;

        /// <inheritdoc />
        public virtual bool isInEditMode => logic.isInEditMode;

        #region [OBSOLETE]

        IEnumerable<KeyValuePair<StaticEquipmentID, StaticEquipmentInfo>> IPresentationEquipmentManager.GetStaticEquipmentList()
        {
            // The scene scan runs until it finds something. An empty result leaves staticEquipment
            // null, so the next call scans the rooms again.
            if (staticEquipment == null)
            {
                var list = new List<KeyValuePair<StaticEquipmentID, IEquipmentActor>>(initialStaticEquipmentCapacity);
                foreach (var roomViewPair in clubInteractionProvider.rooms)
                {
                    // Includes inactive children. Only actors with no equipmentInfo, meaning ones
                    // not yet bound, are collected.
                    var equipmentActors = roomViewPair.Value.RoomObject.GetComponentsInChildren<IEquipmentActor>(true);
                    foreach (var equipmentActor in equipmentActors)
                    {
                        if (equipmentActor.equipmentInfo == null)
                        {
                            list.Add(
                                new KeyValuePair<StaticEquipmentID, IEquipmentActor>(
                                    new StaticEquipmentID(roomViewPair.Value.RoomConductor.RoomSetupDataInfo.roomType, equipmentActor.name),
                                    equipmentActor
                                )
                            );
                        }
                    }
                }

                if (list.Count > 0)
                {
                    // ToDictionary throws ArgumentException if two actors share a room type and
                    // name, because both give the same StaticEquipmentID.
                    staticEquipment = list.ToDictionary(x => x.Key, x => x.Value);
                }
            }

            // Builds a new StaticEquipmentInfo dictionary on each call from the actors' current
            // estate type, placement, level, lock and editable values.
            return (staticEquipment ?? new Dictionary<StaticEquipmentID, IEquipmentActor>())
                .ToDictionary(
                    x => x.Key,
                    x => new StaticEquipmentInfo(x.Value.estateType, x.Value.placement, x.Value.showAtLevel, x.Value.initiallyLocked, x.Value.editable)
                );
        }

        #endregion

        #endregion


        //-------------------------------------------------------------
        #region IPresentationEquipmentManager Interface implementation

        //-------------------------------
        internal void OnEquipmentAssemblyStartEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(actor.gameObject, null, delegate (IEquipmentActorEvents target, BaseEventData eventData) { target.OnAssemblyStarted(); });
            }
        }
        //-------------------------------
        internal void OnEquipmentStateChangedEvent(int id, EquipmentState oldState, EquipmentState newState)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // Only the overhead UI responds to state changes here; the old and new states are
                // not read.
                UpdateOverheadUI(actor);
            }
        }

        //-------------------------------
        internal void OnEquipmentRepairRequiredEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // Repair mode is switched on here and off in OnEquipmentEndRepairEvent; both
                // ignore unknown ids.
                actor.SetRepairMode(true);
            }
        }

        //-------------------------------
        internal void OnEquipmentEndRepairEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                actor.SetRepairMode(false);
            }
        }

        //-------------------------------
        internal void OnEquipmentStartUnlockingEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                actor.StartedUnlocking();
            }
        }

        //-------------------------------
        internal void OnEquipmentUpgradedEvent(int id, int upgradeLevel)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // The hint auto-hides after 2.5 seconds, shorter than the default of 5.
                ShowHintOverheadUIIcon(actor, Loc.Get("equipmentUpgradedHintMessage"), 2.5f);

                // The upgrade level travels in UpgradeEventData, and the handler casts the event
                // data back to that type to read it.
                ExecuteEvents.Execute<IEquipmentActorEvents>(actor.gameObject, new UpgradeEventData(upgradeLevel), delegate(IEquipmentActorEvents target, BaseEventData eventData) { target.OnUpgraded((UpgradeEventData)eventData); });
            }
        }

        #endregion


        //-------------------------------------------------------------
        #region Protected methods

        //-------------------------------
        /// <summary>
        /// Updates state of "equipment" icon.
        /// </summary>
        protected void UpdateOverheadUI(int actorId)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(actorId, out actor))
            {
                UpdateOverheadUI(actor);
            }
        }

        //-------------------------------
        protected void SendEquipmentSelectedEvent(int id, IEquipmentInfo equipmentInfo)
        {
            // Listeners are invoked before the hub event; the hub event carries a null view when
            // the id has no actor.
            onEquipmentSelected?.Invoke(id, equipmentInfo);
            
            actors.TryGetValue(id, out var view);
            
            InteractionHub.ReceiveEvent(new EquipmentClickedInteractionEvent { View = view });
        }

        //-------------------------------
        protected void SendEquipmentDeselectedEvent(int id)
        {
            onEquipmentDeselected?.Invoke(id);
        }

        //-------------------------------
        protected GameObject FindPrefab(IEquipmentInfo equipmentInfo)
        {
            // Two-level lookup: itemType picks the list and resourceId picks the prefab. For
            // example, type index 2 with resourceId 5 returns prefabsList[2].array[5]; a negative
            // id or one past the array length returns null.
            int estateTypeId = equipmentInfo.estateType.resourceId;

            var prefabsList = SelectPrefabList(equipmentInfo.estateType);
            if (prefabsList != null)
            {
                if (estateTypeId >= 0 && estateTypeId < prefabsList.array.Length)
                {
                    return prefabsList.array[estateTypeId];
                }
            }

            return null;
        }

        //-------------------------------
        // Shows "hint" message...
        protected void ShowHintOverheadUIIcon(int id, string text_, float delay = 5)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                ShowHintOverheadUIIcon(actor, text_, delay);
            }
        }

        //-------------------------------
        protected void ShowHintOverheadUIIcon(IEquipmentActor actor, string text_, float delay = 5)
        {
            // A new holder is built for each hint, so setting its delay does not touch the shared
            // prefab.
            var holder = new OverheadIconInstanceHolder<HintTextIcon>(hintTextIconPrefab, null, false);
            holder.icon.autoHideDelay = delay;    // We can simply set it like this, as it is not the same prefab...
            holder.instance.txtHint.text = text_;
            // The hint goes in front when this actor is the one the logic reports as selected.
            holder.icon.FrontIcon = (actor.id == logic.selectedEquipmentId);

            actor.SetOverheadUIIcon(holder, true);
        }

        //-------------------------------
        // Override me...
        protected virtual void UpdateOverheadUI(IEquipmentActor actor)
        {
        }

        //-------------------------------
        protected virtual void SetActorEventHandlers(IEquipmentActor actor, bool editingMode, bool allowPlacing)
        {
            // Adds a listener on every call. Selectability is checked when the click happens, not
            // when the listener is added.
            actor.pointerClickEvent.AddListener((id, data) =>
            {
                if (actor.selectable)
                {
                    logic.SelectEquipmentRequest(id);
                }
            });
        }
        #endregion Protected methods

        #region Private methods

        //-------------------------------
        private CustomAssets.Lists.GameObjectsList SelectPrefabList(EstateType estateType)
        {
            // prefabsList is indexed by the numeric value of the subtype, matching the enum labels
            // given to the inspector list.
            int index = (int)estateType.itemType;
            if (prefabsList != null && index >= 0 && index < prefabsList.Length)
            {
                return prefabsList[index];
            }

            return null;
        }

        //-------------------------------
        private GameObject SelectDeliveryPrefab(RoomCoordinates size, bool wallEquipment)
        {
            // Returns the first entry in array order whose wall flag matches and whose inclusive
            // size range contains the size. For example, size (2,3) matches min (1,1) and max
            // (2,4), but not max (2,2).
            foreach (var prefab in deliveryPrefabs)
            {
                if (prefab.wallEquipment == wallEquipment
                    && size.x >= prefab.minSize.x && size.y >= prefab.minSize.y
                    && size.x <= prefab.maxSize.x && size.y <= prefab.maxSize.y)
                {
                    return prefab.prefab;
                }
            }

            return null;
        }

        //-------------------------------
        private GameObject SelectRepairPrefab(RoomCoordinates size, bool wallEquipment)
        {
            // Unlike delivery, repair needs an exact size and wall match; the first matching entry
            // wins.
            int index = Array.FindIndex(repairPrefabs, pi => pi.size == size && pi.wallEquipment == wallEquipment);
            if (index >= 0)
            {
                return repairPrefabs[index].prefab;
            }

            return null;
        }

        //-----------------------------------
        private void OnRoomActivatedEvent(string roomName)
        {
            // Activation and deactivation run the same refresh, which reads the room's current
            // display mode.
            UpdateActorsDisplayMode(roomName);
        }

        //-----------------------------------
        private void OnRoomDeactivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        //-------------------------------
        private void OnLevelUp(int level)
        {
            foreach (var actor in actors.Values)
            {
                // Each registered actor re-checks its availability on every level change.
                actor.UpdateAvailability();
            }
        }

        //-------------------------------
        private void OnEquipmentActorPlacementUpdated(int id, EquipmentPlacement placement)
        {
            (logic as Logic.Estate.Facade.EquipmentManagerGame)?.OnEquipmentPlacementUpdated(id, placement);
        }

        #region Utils

        //-------------------------------
        private void UpdateActorsDisplayMode(string roomName)
        {
            var roomView = clubInteractionProvider.GetRoom(roomName);

            var displayMode = roomView.ActorsDisplayMode;
            foreach (var actor in actors.Values)
            {
                // Actors are matched to the room by comparing room-name strings; actors in other
                // rooms keep their display mode.
                if (actor.equipmentInfo.roomName.ToString() == roomName)
                {
                    actor.SetDisplayMode(displayMode);
                }
            }
        }

        #endregion Util

        #endregion
    }

    /// <summary>
    /// Equipment selection sent to the interaction hub, carrying the selected equipment actor as
    /// the view (null when the id has no actor).
    /// </summary>
    public class EquipmentClickedInteractionEvent : IInteractionEvent<IEquipmentActor>
    {
        public PointerEventData EventData { get; set; }
        public IEquipmentActor View { get; set; }
    }
}
