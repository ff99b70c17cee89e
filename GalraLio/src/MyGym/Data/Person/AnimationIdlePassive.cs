/*
 * Random is -1, so Default takes zero and Passive_0 through Passive_3 take 1 to 4.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum AnimationIdlePassive
	{
		Random = -1,
        Default,
        Passive_0,
        Passive_1,
        Passive_2,
        Passive_3
	}
}
