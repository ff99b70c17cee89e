/*
 * Serves the save-game serialization providers from one object: exercise and estate-type lookups
 * by id from DataTables, returning null for unknown ids, and a string-based enum converter newly
 * created on each read of DefaultEnumConverter.
 */
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization
{
	public class SaveGameConverter : ISaveGameConverterProvider, IExerciseProvider, IEstateTypeProvider
	{
		public IExerciseProvider    ExerciseProvider    => this;
		public IEstateTypeProvider  EstateTypeProvider  => this;
		public Newtonsoft.Json.JsonConverter DefaultEnumConverter => new StringEnumConverter();

		public Exercise GetExercise(int id)
		{
			Exercise result;
			return DataTables.instance.exercises.TryGetValue(id, out result)
				? result
				: null;
		}

		public EstateType GetEstateType(int id)
		{
			EstateType result;
			return DataTables.instance.estateTypes.TryGetValue(id, out result)
				? result
				: null;
		}
	}
}
