/*
 * Ways to derive a particle count: one-to-one, logarithmic, power, halved or a constant ten.
 */
namespace GalraLio.MyGym.View.Rewards
{
	public enum ParticlesCountType
	{
		OneToOne,
		Logarithmic,
		Pow,
		DivideByTwo,
		ConstantTen
	}
}
