/*
 * Relays the base equipment manager's selection and deselection events as the injected signals,
 * and builds overhead icons for broken equipment. Ids arrive from the base, are looked up in
 * `actors`, and are ignored when no actor matches. A help-requested actor gets a clickable icon
 * that routes back into `SelectEquipmentRequest`. A help-received actor gets a fixed icon whose
 * avatar is loaded asynchronously. Reselecting a help-requested actor dispatches
 * `RepairStepSignal`.
 */
using UnityEngine;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.HUD.Repair;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Demo")]
    public class PresentationEquipmentManagerDemo : PresentationEquipmentManagerBase
	{
        #region Strange signals
        [Inject]
        public EquipmentSelected EquipmentSelected { get; set; }

        [Inject]
        public EquipmentDeselected EquipmentDeselected { get; set; }

		[Inject]
		public AvatarLoader AvatarLoader { get; set; }

	    [Inject]
	    public IEquipmentManager EquipmentManager { get; set; }

	    [Inject]
	    public RepairStepSignal RepairStepSignal { get; set; }

        #endregion

        /// <summary>
        /// Handlers are attached only here, so selection events the base raises before Start runs
        /// are not relayed as signals.
        /// </summary>
        protected override void Start()
        {
	        base.Start();
	        onEquipmentSelected += OnEquipmentSelected;
            onEquipmentDeselected += OnEquipmentDeselected;
        }

	    /// <summary>
	    /// Only a known actor in `BrokenHelpRequested` state triggers a repair step; every other
	    /// case just logs.
	    /// </summary>
	    protected internal override void OnReselectEvent(int id)
	    {
		    Debug.Log("On reselection event");
		    IEquipmentActor actor;

		    if (actors.TryGetValue(id, out actor))
		    {
			    Debug.Log($"Actor: {actor}");
			    
			    if (actor.equipmentInfo.state == EquipmentState.BrokenHelpRequested)
			    {
				    RepairStepSignal.Dispatch(id);
				    
			    }
		    }
	    }

		/// <summary>
		/// Only the two broken-help states set an icon; any other state leaves the actor's current
		/// icon as it is.
		/// </summary>
		protected override async void UpdateOverheadUI(IEquipmentActor actor)
		{
			var actorId = actor.id;
			var data = actor.equipmentInfo;
			switch (data.state)
			{
				case EquipmentState.BrokenHelpRequested:
				{
					var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
					var overheadUIData = new OverheadUIDataEquipment{state = OverheadUIDataEquipment.State.HelpRequested};
					overheadUIData.ApplyData(equipmentOverheadIcon.instance);

					// The click handler captures the id rather than the actor and asks the base to
					// select that equipment, passing `false`.
					equipmentOverheadIcon.instance.onClick.AddListener(() => OnHelpClicked(actorId));

					actor.SetOverheadUIIcon(equipmentOverheadIcon, true);
					break;
				}
				case EquipmentState.BrokenHelpReceived:
				{
					// With no fixed message nothing is shown, and the previous icon stays.
					if (actor.equipmentInfo.LatestFixedMessage == null) return;
					var fixedEquipIcon = new OverheadIconInstanceHolder<FixedEquipIcon>(fixedEquipIconPrefab);
					// The icon is set before the avatar load so it appears at once, and the avatar
					// is filled in afterwards.
					actor.SetOverheadUIIcon(fixedEquipIcon, true);

					var fixedMessage = actor.equipmentInfo.LatestFixedMessage;
					// Control returns to the caller here, so the actor or icon may be destroyed
					// before the load finishes.
					var avatar = await AvatarLoader.GetAvatarAsync(fixedMessage.SocialNetworkType, fixedMessage.SocialId);
					//если к этому моменту актор не разрушен и иконка не разрушена и аватар is not null
					if (actor as MonoBehaviour && fixedEquipIcon.instance && avatar != null)
					{
						fixedEquipIcon.instance.Avatar = avatar;
					}
					break;
				}
			}
		}

	    private void OnEquipmentSelected(int id, IEquipmentInfo info)
	    {
		    IEquipmentActor actor;
		    if (actors.TryGetValue(id, out actor))
		    {
			    EquipmentSelected.Dispatch(actor);
			}
	    }

	    private void OnEquipmentDeselected(int id)
	    {
		    IEquipmentActor actor;
		    if (actors.TryGetValue(id, out actor))
		    {
			    EquipmentDeselected.Dispatch(actor);
			}
	    }

	    private void OnHelpClicked(int equipId)
	    {
			SelectEquipmentRequest(equipId, false);
	    }
	}
}
