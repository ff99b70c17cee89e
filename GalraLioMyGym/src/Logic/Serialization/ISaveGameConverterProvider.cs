/*
 * Supplies the exercise and estate type providers and the default enum JSON converter used for
 * saved games.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization
{
    public interface ISaveGameConverterProvider
    {
        IExerciseProvider ExerciseProvider { get; }
        IEstateTypeProvider EstateTypeProvider { get; }
        JsonConverter DefaultEnumConverter { get; }
    }
}
