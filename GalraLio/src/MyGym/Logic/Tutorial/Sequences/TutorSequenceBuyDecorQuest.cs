/*
 * Tutorial that walks the player through buying decor. Unless the club room is already active, it
 * moves the camera there. It then prompts the player to open the shop with the Decor category
 * preselected and waits for the shop to close. If the club is left in editing mode, it also waits
 * until editing ends. It is needed once the player reaches DecorStartLevel and is not repeatable.
 * Init fails when no club room exists.
 */
using System;
using System.Collections;
using System.Linq;
		
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceBuyDecorQuest : TutorSequenceBase
	{
		private readonly UnityEvent isEditingFinished = new UnityEvent();
		private readonly UnityEvent cameraMovementComplete = new UnityEvent();

		[Inject]
		public NewItemsCountUpdated NewItemsCountUpdated { get; set; }
		
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public IRoomManager RoomManager { get; set; }

		#region OverriddenProperties

		public override string ID
		{
			get { return "TutorBuyDecorQuest"; }
		}

		public override bool IsNeeded
		{
			get { return PlayerProfile.level >= DecorStartLevel; }
		}

		public override bool NeedBlockGameSave
		{
			get { return true; }
		}

		public override bool NeedBlockHUD
		{
			get { return false; }
		}

		public override bool IsRepeatable
		{
		    get
		    {
		        return false;
		    }
		}

	    #endregion

		/// <summary>
		/// Lowest level requirement among decor estate types, with non-decor types mapped to
		/// int.MaxValue, but never below 8. With decor at levels 5 and 12 the minimum is 5, so the
		/// result is 8. With no decor types it is int.MaxValue, and IsNeeded stays false.
		/// </summary>
		private int DecorStartLevel { get { return Math.Max(8, DataTables.instance.estateTypes.Min(d => d.Value.itemType != Data.Estate.EstateType.Subtype.Decor ? int.MaxValue : d.Value.levelRequirement)); } }

		public override bool Init()
		{
			if (!base.Init())
				return false;
			
			clubRoomName = RoomManager.GetRoomNameOfType(GalraLio.MyGym.Data.Room.RoomType.Club);
			if (clubRoomName == null)
				return false;

			return true;
		}

		private string clubRoomName;

		public override void Start()
		{
			// The room is resolved once here and read later by the camera lambda.
			IRoomView room = Presenter.clubInteractionProvider.GetRoom(clubRoomName);

			// The step is skipped when the club is already the active room. The MoveCamera lambda
			// returns null in the same case.
			AddStep().DebugName("Move camera")
					 .BreakAtStartIf(() => Presenter.clubInteractionProvider.activeRoomName == clubRoomName, false)
					 .LockCameraForStep()
					 .ZoomCamera(() => 0.8f, false)
			         .MoveCamera(() =>
			         {
				         if (Presenter.clubInteractionProvider.activeRoomName == clubRoomName)
					         return null;

				         return (room.roomObject.transform);
			         }, true, result => cameraMovementComplete.Invoke())
			         .Do(() => Presenter.ShowBlockRect(false))
			         .Until(cameraMovementComplete);

			AddStep().DebugName("Open shop")
					 .ShowTutorialMessage(Loc.Get("decorationsShowMessage"), true)
					 .LockCameraForStep()
					 .Do(() => {
									var windowOpener = Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop);
									// These options make the shop open on Decor. DoAtFinish clears
									// them so later shop openings are not forced to that category.
									windowOpener.Options = new ShopWindowOptions {Category = ShopItemType.Decor};
					 })
					 .ShowOverheadArrowAt(() => Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform, new Vector3(-100, 200, 0), default(Vector3))
					 .ShowRect(() => Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform as RectTransform, true)
					 .Until(Presenter.gui.xshop.OnShowHandler)
					 .DoAtFinish(() => {Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).Options = null;});

			AddStep().DebugName("Wait for shop closed")
					 .Until(Presenter.gui.xshop.OnHideHandler);

			// The step is skipped when the club is not in editing mode, for example when the shop
			// closed without placing decor.
			AddStep().DebugName("Wait for decor installation finished")
					 .Do(() => Coroutiner.StartCoroutine(WaitForClubEditingFinished(isEditingFinished.Invoke)))
					 .Until(isEditingFinished)
			         .BreakAtStartIf(() => !Presenter.IsClubInEditingMode(), false);
			
			base.Start();
		}

		/// <summary>
		/// WaitUntil checks the editing state every frame, then the callback ends the step.
		/// </summary>
		private IEnumerator WaitForClubEditingFinished(Action action)
		{
			yield return new WaitUntil(() => !Presenter.IsClubInEditingMode());

			action.Invoke();
		}

	}
}
