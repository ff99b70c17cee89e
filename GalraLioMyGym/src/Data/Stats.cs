using System;
using System.Linq;

namespace GalraLio.MyGym.Data
{
    /// <summary>Points an exercise (or the equipment's final exercise) gives to each body area.</summary>
    [Serializable]
    public class Stats
    {
        public int cardio;
        public int torso;
        public int arms;
        public int legs;

        public int Get(ExerciseType type)
        {
            switch (type)
            {
                case ExerciseType.Cardio: return cardio;
                case ExerciseType.Torso: return torso;
                case ExerciseType.Arms: return arms;
                case ExerciseType.Legs: return legs;
                default: return 0;
            }
        }

        /// <summary>The points of the main area (see Type); the tables give from 0 to 4.</summary>
        public float MainNormalizedValue => Type == ExerciseType.Unknown ? 0f : Get(Type);

        /// <summary>The area that gets the most points (the first in Cardio, Torso, Arms, Legs order on a tie); Unknown without any.</summary>
        public ExerciseType Type
        {
            get
            {
                var types = new[] { ExerciseType.Cardio, ExerciseType.Torso, ExerciseType.Arms, ExerciseType.Legs };
                var best = types.OrderByDescending(Get).First();
                return Get(best) > 0 ? best : ExerciseType.Unknown;
            }
        }
    }

    /// <summary>What one exercise earns the gym.</summary>
    [Serializable]
    public class ExerciseProfits
    {
        public int coins;
        public int exp;
    }
}
