/*
 * Guides a player of level 3 or more, whose club room is still at its initial size, through buying
 * a piece of equipment. Start queues six steps on the base sequence: center the camera on the
 * club, show a message, open the shop on the equipment category, wait for shop placeholders, buy
 * the second placeholder from the left, then wait for club editing to end. CheckNeededEquip fills
 * the equips list that GetNeededEquipRect later indexes, so the wait step has to run before the
 * buy step. The three private UnityEvents are invoked from callbacks and end the steps that are
 * tied to them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Access;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.PlayMaker.Fsm;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.Events;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceBuyEquipQuest : TutorSequenceBase
	{
		[Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		[Inject] public TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IRoomManager RoomManager { get; set; }

		/// <summary>
		/// Invoked by the MoveCamera completion callback, which ends the first step.
		/// </summary>
		private readonly UnityEvent cameraMovementComplete = new UnityEvent();
		private readonly UnityEvent itemBought = new UnityEvent();
		private readonly UnityEvent isEditingFinished = new UnityEvent();

		private List<LazyCollectionPlaceholder> equips;
		/// <summary>
		/// Set by Init and read by IsNeeded and Start; it stays null until Init runs.
		/// </summary>
		private string clubRoomName;

		public override string ID => "TutorBuyEquipQuest";
		public override bool IsNeeded =>
			PlayerProfile.level >= 3 &&
			RoomManager.IsRoomAtInitialSize(clubRoomName);

		public override bool NeedBlockGameSave => true;

		public override bool NeedBlockHUD => false;

		public override bool IsRepeatable => false;

		/// <summary>
		/// Rejects the sequence when the base check fails, when no room of type Club exists, or
		/// when that room has grown past its initial size.
		/// </summary>
		public override bool Init()
		{
			if (!base.Init())
				return false;

			clubRoomName = RoomManager.GetRoomNameOfType(RoomType.Club);

			if (clubRoomName == null)
				return false;
						
			if (!RoomManager.IsRoomAtInitialSize(clubRoomName))
				return false;

			return true;
		}

		public override void Start()
		{
			// The room is looked up once here and reused by the camera lambda. MoveCamera gets
			// null instead when the club is already the active room, which is the same condition
			// the BreakAtStartIf checks.
			var room = Presenter.clubInteractionProvider.GetRoom(clubRoomName);

			//Move camera step
			AddStep()
				.DebugName("Move camera")

				.BreakAtStartIf(() => Presenter.clubInteractionProvider.activeRoomName == clubRoomName)
				.LockCameraForStep()
				.ZoomCamera(() => 0.8f)
				.MoveCamera(() => Presenter.clubInteractionProvider.activeRoomName == clubRoomName ? null : room.roomObject.transform,
					isInstant: true,
					oncomplete: b => cameraMovementComplete.Invoke())
				.Do(() => Presenter.ShowBlockRect(false))
				.Until(cameraMovementComplete);

			AddStep()
				.DebugName("Show message")
				.ShowTutorialMessage(Loc.Get("newEquipmentShowHeader"), Loc.Get("newEquipmentShowMessage"));

			AddStep()
				.DebugName("Open shop")
				.ShowOverheadArrowAt(() => Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform, new Vector3(-100, 200))
				.ShowRect(() => (RectTransform)Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform)
				.LockCameraForStep()
				.Do(() =>
				{
					var windowOpener = Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop);

					// The scroll lock and Equipment category are stored on the HUD opener so the
					// shop opens on that tab. The step's finish sets Options back to null so later
					// openings do not inherit them.
					windowOpener.Options = new ShopWindowOptions()
					{
						ScrollLocked = true,
						Category = ShopItemType.Equipment
					};
				})
				.Until(Presenter.gui.xshop.OnShowHandler)
				.DoAtFinish(() =>
				{
					Analytics.TutorialStepEvent(TutorialStepId.OpenShop);

					Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).Options = null;
				});

			// Waits until CheckNeededEquip finds at least two placeholders; the same check also
			// fills equips for the next step.
			AddStep()
				.DebugName("Wait for items")
				.ShowBlockRect(false)
				.LockCameraForStep()
				.Until(CheckNeededEquip);

			// TryToBuyDecorOrEquipSignal is listened to only while this step runs. Any item bought
			// through it counts, because OnBuyItem ignores the item it receives.
			AddStep()
				.DebugName("Buy")
				.ShowRect(GetNeededEquipRect, true)
				.Delay(0.1f)
				.ShowOverheadArrowAt(() => GetNeededEquipRect().transform, new Vector3(50, -310))
				.Do(() => TryToBuyDecorOrEquipSignal.AddListener(OnBuyItem))
				.Until(itemBought)
				.DoAtFinish(() =>
				{
					TryToBuyDecorOrEquipSignal.RemoveListener(OnBuyItem);

					Analytics.TutorialStepEvent(TutorialStepId.SelectStepper);
				})
				.DoAtFinish(() => TryToBuyDecorOrEquipSignal.RemoveListener(OnBuyItem));

			// Skipped at start when the club is not in editing mode. Otherwise a coroutine checks
			// the editing mode every frame until it ends, then invokes isEditingFinished.
			AddStep()
				.DebugName("Wait for decor installation finished")
				.Do(() => Coroutiner.StartCoroutine(WaitForClubEditingFinished(isEditingFinished.Invoke)))
				.Until(isEditingFinished)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.BuyStepper))
				.BreakAtStartIf(() => !Presenter.IsClubInEditingMode());

			base.Start();
		}

		private RectTransform GetNeededEquipRect()
		{
			// equips is sorted by x ascending, so index 1 is the second placeholder from the left.
			// For example, placeholders at x = 50, -20 and 300 sort to -20, 50, 300, and index 1
			// picks the one at 50.
			return equips[1].GetComponent<RectTransform>();
		}

		private bool CheckNeededEquip()
		{
			// The scene is searched anew on each call, so the list holds only the placeholders
			// present at that moment.
			equips = Object.FindObjectsOfType<LazyCollectionPlaceholder>()?
				.OrderBy(p => p.transform.position.x).ToList();

			return equips != null && equips.Count >= 2;
		}

		private IEnumerator WaitForClubEditingFinished(System.Action action)
		{
			yield return new WaitUntil(() => !Presenter.IsClubInEditingMode());
			action.Invoke();
		}

		private void OnBuyItem(ShopItem item)
		{
			itemBought.Invoke();
		}
	}
}
