/*
 * Salesman animations: greeting, sadness, five idle variants and happiness.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum AnimationSalesman
	{
		Greeting,
		Sadness,
		Idle_0,
		Idle_1,
		Idle_2,
		Idle_3,
		Idle_4,
		Happiness
	}
}
