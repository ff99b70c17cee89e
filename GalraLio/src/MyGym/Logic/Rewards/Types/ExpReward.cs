/*
 * Adds experience to the player profile. When this causes a level-up, it sends a tutorial-step
 * analytics event for reaching level 3, 4 or 5.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class ExpReward : Reward
    {
        public ExpReward(int amount) : base(amount){}
        
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public override RewardType Type => RewardType.Exp;

        protected override void GiveInternal()
        {
            int level = PlayerProfile.level;
            PlayerProfile.AddExperience(Amount);
            
            int newLevel = PlayerProfile.level;
            // Only the level after adding is compared, so a jump from 2 to 4 sends only the step
            // for 4, and no level change sends nothing.
            if (newLevel > level)
            {
                SendAnalyticsEvents(newLevel);
            }
        }

        private void SendAnalyticsEvents(int newLevel)
        {
            // Levels other than 3, 4 and 5 send no event.
            switch (newLevel)
            {
                case 3:
                    Analytics.TutorialStepEvent((int) TutorialStepAnalytics.FirstPrizeCellReached);
                    break;
                case 4:
                    Analytics.TutorialStepEvent((int) TutorialStepAnalytics.SecondPrizeCellReached);
                    break;
                case 5:
                    Analytics.TutorialStepEvent((int) TutorialStepAnalytics.ThirdPrizeCellReached);
                    break;
            }
        }
    }
}
