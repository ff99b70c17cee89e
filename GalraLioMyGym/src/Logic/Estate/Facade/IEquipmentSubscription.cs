using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Lets a caller wait for a free equipment that offers an exercise (see EquipmentRegistry).
    /// </summary>
    public interface IEquipmentSubscription
    {
        void SubscribeToExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable,
            bool fireNowIfFree = false, int? preferableId = default);

        void UnsubscribeFromExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable);
    }
}
