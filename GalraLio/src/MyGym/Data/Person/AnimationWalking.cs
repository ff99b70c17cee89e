/*
 * Auto is zero, so Walking is 1 here but 0 in MovementMode.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum AnimationWalking
	{
		Auto,
		Walking,
		WalkingFast,
		Running
	}
}
