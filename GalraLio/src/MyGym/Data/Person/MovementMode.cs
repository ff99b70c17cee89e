/*
 * Three speeds valued 0 to 2, unlike AnimationWalking, which puts Auto first.
 */
namespace GalraLio.MyGym.Data.Person
{
    public enum MovementMode
    {
        Walking,
        WalkingFast,
        Running
    }
}
