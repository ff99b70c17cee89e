/*
 * Chair animation steps: an intro, five cycle variants numbered 0 to 4, and an outro.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum AnimationChair
	{
        Chair_anim_in,
        Chair_anim_cycle_0,
        Chair_anim_cycle_1,
        Chair_anim_cycle_2,
        Chair_anim_cycle_3,
		Chair_anim_cycle_4,
		Chair_anim_out,
	}
}
