/*
 * Walks a player of level 5 or more through visiting a friend's gym. Start centers the camera on
 * the club if needed, then highlights the HUD friends button until the friends window shows. It
 * then waits for friend entries to appear and highlights the leftmost entry until a switch to
 * another gym is signaled. Completing the sequence also sets ForceBlockTutorialsStart on Logic
 * before the base completion runs.
 */
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceFriends : TutorSequenceBase
	{
		[Inject] public SwitchToAnotherGym SwitchToAnotherGym { get; set; }
		[Inject] public IFriendsManager FriendsManager { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IRoomManager RoomManager { get; set; }

		/// <summary>
		/// Static, so the value can be read without an instance; ID returns this same value.
		/// </summary>
		public static string StaticID => "TutorSequenceFriends";

		public override string ID => StaticID;

		public override bool NeedBlockGameSave => true;

		private readonly UnityEvent onGoToFriendClicked = new UnityEvent();

		public override bool IsNeeded => PlayerProfile.level >= 5;

		public override void Start()
		{
			AddStep()
				.DebugName("show message")
				.MoveCamera(() => 
					{
						// Yields the club room's transform only when another room is active, and
						// null otherwise.
						var g = Presenter.gameObject.GetComponent<IClubInteractionProvider>();
						var r = g.GetRoom(RoomManager.GetRoomNameOfType(RoomType.Club));
						return g.activeRoom != r ? r.roomObject.transform : null; 
					},
					isInstant: true,
					oncomplete: null
				)
				.ShowTutorialMessage(Loc.Get("friendVisitTutorialHeader"), Loc.Get("friendVisitTutorialDetails"));

			AddStep()
				.DebugName("open friends window")
				.ShowOverheadArrowAt(() => Presenter.gui.hud.Get<FriendsHudButton>().transform, new Vector3(175, 77), new Vector3(0, 0, 270))
				.ShowRect(() => (RectTransform)Presenter.gui.hud.Get<FriendsHudButton>().transform)
				.LockCameraForStep()
				.Until(Presenter.gui.friends.OnShowHandler)
				.Do(() =>
				{
					// The scroll lock and the friends button state set here are reverted when the
					// step finishes, so they apply only to this opening of the window.
					var hudFriendsButton = Presenter.gui.hud.Get<FriendsHudButton>();
					hudFriendsButton.Options = new FriendWindowOptions() { LockScroll = true };

					Presenter.SetFriendsButtonActive(true);
				})
				.DoAtFinish(() =>
				{
					Presenter.SetFriendsButtonActive(false);
					Presenter.gui.hud.Get<FriendsHudButton>().Options = null;
				})
				;

			// Blocks input and keeps checking GetLinaRect until it returns a rect.
			AddStep()
				.DebugName("waiting for Friends Window to load")
				.Do(() => { })
				.ShowBlockRect(true)
				.Until(() => GetLinaRect() != null);

			AddStep()
				.DebugName("go to Lina")
				.ShowRect(() => GetLinaRect(), true)
				.Subscribe(
					() =>
					{
						// SwitchToAnotherGym is listened to only while this step runs. OnGymSwitch
						// ignores the player, sends the VisitLina analytics event and fires
						// onGoToFriendClicked.
						SwitchToAnotherGym.AddListener(OnGymSwitch);
					},
					() =>
					{
						SwitchToAnotherGym.RemoveListener(OnGymSwitch);
					}
				)
				.Until(onGoToFriendClicked);

			base.Start();
		}

		private void OnGymSwitch(Player player)
		{
			OnGoToFriendClickEvent();
		}

		private RectTransform GetLinaRect()
		{
			// Friend views are sorted by x ascending and the first one is taken. When none is
			// found, FirstOrDefault gives null and the null-conditional returns null, which the
			// waiting step treats as not ready.
			return Object.FindObjectsOfType<FriendView>()?
				.OrderBy(view => view.transform.position.x).FirstOrDefault()
				?.GetComponent<RectTransform>();
		}

		private void OnGoToFriendClickEvent()
		{
			Analytics.TutorialStepEvent(TutorialStepId.VisitLina);
			onGoToFriendClicked.Invoke();
		}

		protected override void CompleteSequence()
		{
			// Set before the base completion runs, so the flag is already in place during it.
			this.Logic.ForceBlockTutorialsStart = true;
			base.CompleteSequence();
		}
	}
}
