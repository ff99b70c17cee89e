namespace GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours
{
    /// <summary>
    /// Told by the animator when an animation has played, with the number of loops played.
    /// </summary>
    public interface IAnimationComplete
    {
        void OnAnimationComplete(int loopCount);
    }
}
