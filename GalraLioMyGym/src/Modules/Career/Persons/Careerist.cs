using System;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    /// <summary>
    /// A character on a career path: trains on its own, spending energy that comes back one point
    /// every CareerConfig.Energy.RestoreEnergySeconds.
    /// </summary>
    public class Careerist
    {
        public Careerist(Persona person, CareerConfig careerConfig)
        {
            Person = person;
            CareerConfig = careerConfig;
        }

        public Persona Person { get; }

        public CareerConfig CareerConfig { get; }

        public CareeristEnergy Energy { get; } = new CareeristEnergy();

        /// <summary>
        /// The series of exercises being run, or null when none is.
        /// </summary>
        public TrainingSequence TrainingSequence { get; set; }

        /// <summary>
        /// Time left of the single exercise in progress, or null when the careerist is idle.
        /// </summary>
        public TimeSpan? CurrentExerciseDuration { get; set; }
    }

    public class CareerConfig
    {
        public CareerEnergyConfig Energy { get; set; } = new CareerEnergyConfig();
    }

    public class CareerEnergyConfig
    {
        public float RestoreEnergySeconds { get; set; }
    }

    public class CareeristEnergy
    {
        public int Value { get; set; }

        public int MaxValue { get; set; }

        /// <summary>
        /// Time until the next point comes back; null when nothing is being restored.
        /// </summary>
        public TimeSpan? TimeTillNextRestore { get; set; }
    }

    /// <summary>
    /// A series of exercises that ends at EndTime.
    /// </summary>
    public class TrainingSequence
    {
        public DateTime EndTime { get; set; }

        public TimeSpan TimeLeft
        {
            get
            {
                var left = EndTime - DateTime.UtcNow;
                return left > TimeSpan.Zero ? left : TimeSpan.Zero;
            }
        }
    }
}
