/*
 * Turns the base manager's id-based selection events into actor-carrying Strange signals and
 * builds overhead icons for broken equipment that asked for or received help. Start adds the
 * selection handlers after base setup. Each handler looks up the actor by id in the inherited
 * actors map and does nothing if the id is unknown. For help-requested equipment, clicking the
 * icon asks to select that equipment. For help-received equipment, a fixed icon appears at once
 * and the helper's avatar is filled in after an asynchronous load, provided the actor and icon
 * still exist.
 */
using System;
using Communication;
using JetBrains.Annotations;
using GalraLio.Extensions;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Repair;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;
using UnityEngine.UI;


namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Demo")]
    public class PresentationEquipmentManagerDemo : PresentationEquipmentManagerBase
    {
        /// <summary>
        /// Both signals receive the actor found for an id, not the id itself.
        /// </summary>
        [Inject]
        public global::GalraLio.MyGym.Core.Strange.Signals.EquipmentSelected EquipmentSelected { get; set; }
        [Inject]
        public global::GalraLio.MyGym.Core.Strange.Signals.EquipmentDeselected EquipmentDeselected { get; set; }

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }
        [Inject]
        public ILogicEquipmentManager LogicEquipmentManager { get; set; }

        [Inject]
        public RepairStepSignal RepairStepSignal { get; set; }

        /// <summary>
        /// Prefab for the help-received icon; the help-requested icon comes from the inherited
        /// equipmentOverheadIconPrefab instead.
        /// </summary>
        [SerializeField, EditorAssigned] protected FixedEquipIcon fixedEquipIconPrefab;

        protected override void Start()
        {
            base.Start();

            // These handlers convert the base events' ids into actors before dispatching the
            // injected signals.
            onEquipmentSelected += OnEquipmentSelected;
            onEquipmentDeselected += OnEquipmentDeselected;
        }

        /// <summary>
        /// Only an actor in BrokenHelpRequested state dispatches RepairStepSignal with its id;
        /// unknown ids and other states just log.
        /// </summary>
        protected override void OnReselectEvent(int id)
        {
            Debug.Log("On reselection event");
            IEquipmentActor equipmentActor;
            if (actors.TryGetValue(id, out equipmentActor))
            {
                Debug.Log($"Actor: {equipmentActor}");
                if (equipmentActor.equipmentInfo.state == EquipmentState.BrokenHelpRequested)
                {
                    RepairStepSignal.Dispatch(id);
                }
            }
        }

        protected override async void UpdateOverheadUI(IEquipmentActor actor)
        {
            Debug.Log($"!!!           Updating overhaedUi in demo: {actor.equipmentInfo.state} #{actor.id}");
            // The id is copied into a local so the click lambda keeps the id of the actor the icon
            // was built for.
            int actorId = actor.id;
            IEquipmentInfo equipmentInfo = actor.equipmentInfo;
            EquipmentState state = equipmentInfo.state;

            // States other than the two broken-help ones set no icon in this method.
            if (state == EquipmentState.BrokenHelpRequested)
            {
                // A new holder is created on every update and handed to the actor through
                // SetOverheadUIIcon.
                OverheadIconInstanceHolder<SingleActionIcon> helpRequestedIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
                OverheadUIDataEquipment helpRequestedDataEquipment = new OverheadUIDataEquipment()
                {
                    state = OverheadUIDataEquipment.State.HelpRequested
                };
                // ApplyData picks sprites at the HelpRequested index of the icon's sprite arrays.
                helpRequestedDataEquipment.ApplyData(helpRequestedIcon.instance);
                helpRequestedIcon.instance.onClick.AddListener(() => OnHelpClicked(actorId));
                actor.SetOverheadUIIcon(helpRequestedIcon);
            }
            else if (equipmentInfo.state == EquipmentState.BrokenHelpReceived)
            {
                // check if there is a message from the help
                if (actor.equipmentInfo.LatestFixedMessage != null)
                {
                    // The icon is attached before the await, so it shows while the avatar is still
                    // loading.
                    OverheadIconInstanceHolder<FixedEquipIcon> helpReceivedIcon = new OverheadIconInstanceHolder<FixedEquipIcon>(fixedEquipIconPrefab);
                    actor.SetOverheadUIIcon(helpReceivedIcon);
                    EquipmentFixedMessage message = actor.equipmentInfo.LatestFixedMessage;

                    // load the avatar
                    Sprite loadedSprite = await AvatarLoader.GetAvatarAsync(message.NetworkType, message.SocialId);

                    // set the avatar to the overhead ui, but check first that the actor was not removed meanwhile, which can happen quite often
                    // overhead ui icon will be destroyed when the actor is removed anyway
                    if (actor as MonoBehaviour && helpReceivedIcon.instance)
                    {
                        // The MonoBehaviour cast and the instance check use Unity's bool
                        // conversion, so a destroyed actor or icon counts as false and the sprite
                        // is not assigned.
                        helpReceivedIcon.instance.Avatar = loadedSprite;
                    }
                }
            }
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo info)
        {
            IEquipmentActor equipmentActor;
            if (actors.TryGetValue(id, out equipmentActor))
            {
                EquipmentSelected.Dispatch(equipmentActor);
            }
        }

        private void OnEquipmentDeselected(int id)
        {
            IEquipmentActor equipmentActor;
            if (actors.TryGetValue(id, out equipmentActor))
            {
                EquipmentDeselected.Dispatch(equipmentActor);
            }
        }

        /// <summary>
        /// Clicking the help icon requests selection of that equipment, passing false as the second
        /// argument.
        /// </summary>
        private void OnHelpClicked(int equipId)
        {
            SelectEquipmentRequest(equipId, false);
        }
    }
}
