/*
 * Style reward whose granting only dispatches the StyleUpdated signal. Its amount goes to the base
 * class and is not used here.
 */
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
	public class StyleReward : Reward
	{
		[Inject]
		public StyleUpdated StyleUpdated { get; set; }

		public StyleReward(int amount) : base(amount)
		{
		}

		protected override void GiveInternal()
		{
			StyleUpdated.Dispatch();
		}

		public override RewardType Type => RewardType.Style;
	}
}
