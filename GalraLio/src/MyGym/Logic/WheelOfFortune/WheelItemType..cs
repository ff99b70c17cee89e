/*
 * Kinds of wheel of fortune prize, with fixed values 0 to 6.
 */
namespace GalraLio.MyGym.Logic.WheelOfFortune
{
	public enum WheelItemType
	{
		Currency = 0,
		Juice = 1,
		Fruit = 2,
		SportResource = 3,
		Expand = 4,
		Storage = 5,
		Repair = 6
	}
}
