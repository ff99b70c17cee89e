/*
 * CSV-loaded sport exercise: its equipment, tier, the sportsman types in the needed and result
 * columns, the resource needed, duration and required level. CSVName maps column headers to
 * fields.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Sport
{
    public class SportExercise
    {
        public static readonly int InvalidId = -1;

        public int id;

        [CSVName("equipment_id")]
        public int equipmentId;

        [CSVName("exercise_tier")]
        public int exerciseTier;

        [CSVName("sportsmen_needed")]
        public SportsmanType trainFrom;

        [CSVName("sportsmen_result")]
        public SportsmanType trainTo;

        [CSVName("resource_needed")]
        public StorableType needResource;

        [CSVName("duration")]
        public TimeSpan duration;

        [CSVName("levelRequired")]
        public int leverRequired;

        public string sportLocNameId;
    }
}
