/*
 * Picks a fresh handler for the player's own tree on each call. The checks run in this order:
 * event not started, event ended, level below the minimum, then the receiving period (collect or
 * nothing to collect), then the unpacking period (unpack or all unpacked), and otherwise over.
 */
using System.Linq;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class MyTreeHandlerProvider : TreeHandlerProvider {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }


        public override TreeHandler GetHandler() {
            if (!Timeline.IsEventStarted)
                return new WhenEventIsNotYetStartedHandler(Timeline.Config.StartOfChristmasEvent);

            if (Timeline.IsEventEnded)
                return new WhenEventIsOverHandler();

            // Example: with a minimum of 10, a level-9 player gets WhenLevelIsTooLow(10) for the
            // whole event, whatever the gift state.
            if (PlayerProfile.level < XmasConfig.MinLevelToParticipate)
                return new WhenLevelIsTooLow(XmasConfig.MinLevelToParticipate);

            // This is checked before the unpacking period, so if both periods are active the
            // receive branch wins.
            if (Timeline.ItsTimeToReceiveGifts) {
                bool hasAnyActiveGifts = XmasLogic.GetAvailableGifts().Any();
                
                return hasAnyActiveGifts ?
                    (TreeHandler) new WhenGiftsAreReadyToBeCollectedHandler() : 
                    new WhenEventStartedButNoGiftsToCollectHandler();
            }
            
            if (Timeline.ItsTimeToUnpackGifts) {
                bool hasGiftsToUnpack = XmasLogic.PlayerHasSomeGiftsToUnpack;
                return hasGiftsToUnpack ? (TreeHandler) new WhenGiftsShouldBeUnpackedHandler() : new WhenUnpackedAllGiftsHandler();
            }
            return new WhenEventIsOverHandler();

        }
    }
}
