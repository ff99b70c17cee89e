/*
 * One wheel slot: its kind, the reward it grants, and the weight copied from its config.
 */
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItem
    {
        public WheelItemType Type { get; set; }
        public Reward Reward { get; set; }
        public int Weight { get; set; }
    }
}
