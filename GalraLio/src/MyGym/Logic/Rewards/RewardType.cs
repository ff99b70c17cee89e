/*
 * Kinds of reward with fixed values: experience, resources, currency and style.
 */
namespace GalraLio.MyGym.Logic.Rewards
{
	public enum RewardType
	{
		Exp = 0,
		Resources = 1,
		Currency = 2,
		Style = 3
	}
}
