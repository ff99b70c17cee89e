namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// A person whose running exercise can be shortened (see Person.SpeedUpExercise).
    /// </summary>
    public interface ICanSpeedUpExercise
    {
        /// <summary>
        /// Shortens the exercise so that goalDuration seconds remain.
        /// </summary>
        void SpeedUpExercise(float goalDuration);
    }
}
