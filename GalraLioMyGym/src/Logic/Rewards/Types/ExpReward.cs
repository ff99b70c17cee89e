/*
 * Experience reward that adds its amount through the injected profile manager and compares the
 * level before and after, sending a tutorial analytics step only when the level rose.
 */
namespace GalraLio.MyGym.Logic.Rewards.Types
{
	public class ExpReward : Reward
	{
		[Inject]
		public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

		public override RewardType Type
		{
			get { return RewardType.Exp; }
		}

		public ExpReward(int amount) : base(amount)
		{
		}

		protected override void GiveInternal()
		{
			int curLevel = PlayerProfile.level;

			PlayerProfile.AddExperience(Amount);

			int newLevel = PlayerProfile.level;
			// Only the final level is reported. A jump from level 2 to level 4 sends CarUnlock
			// alone, and level 3's RobotUnlock is never sent. Levels other than 3, 4 and 5 send
			// nothing.
			if (newLevel > curLevel)
			{
				SendAnalyticsEvents(newLevel);
			}
		}

		private void SendAnalyticsEvents(int newLevel)
		{
			switch (newLevel)
			{
				case 3:
					Analytics.TutorialStepEvent(TutorialStepNameGeneral.RobotUnlock);
					break;
				case 4:
					Analytics.TutorialStepEvent(TutorialStepNameGeneral.CarUnlock);
					break;
				case 5:
					Analytics.TutorialStepEvent(TutorialStepNameGeneral.HelicopterUnlock);
					break;
			}
		}
	}
}
