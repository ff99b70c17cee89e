/*
 * Opens the friends list window from the HUD. It can be enabled only once the friends tutorial
 * sequence has started, whether that sequence is still running or finished.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using GalraLio.MyGym.Logic.Quests.Facade;
	using GalraLio.MyGym.Logic.Scenarios.Tutorial;
	using GalraLio.MyGym.Logic.Tutorial;
	using GalraLio.MyGym.View.UI.WindowTypes;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class FriendsHudButton : HudWindowOpener
	{
		#region Injections

		[Inject]
		public LogicQuests Quests { get; set; }

		[Inject]
		public LogicTutorial LogicTutorial { get; set; }

		#endregion Injections

		#region Overrides

		protected override bool CanBeEnabled
		{
			get
			{
				// Both checks are needed so the button stays available during the tutorial and
				// after it ends.
				return
					LogicTutorial.IsTutorialRunning<FriendsTutorialSequence>() ||
					LogicTutorial.IsTutorialFinished<FriendsTutorialSequence>();
			}
		}

		public override WindowType Type
		{
			get { return new FriendsList(); }
		}

		#endregion Overrides
	}
}
