/*
 * Trainer client states: locked, empty, in progress and done.
 */
namespace GalraLio.MyGym.Logic.Trainers
{
    public enum TrainerClientType
    {
        Locked,
        Empty,
        InProgress,
        Done
    };
}
