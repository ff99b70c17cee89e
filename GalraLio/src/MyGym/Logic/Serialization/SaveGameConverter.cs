/*
 * Acts as the ISaveGameConverterProvider that the save-game converters look for in the serializer
 * context. It answers exercise and estate-type lookups itself from DataTables.instance, so those
 * tables must be loaded before a save is read.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization
{
	/// <summary>
	/// A <see cref="ISaveGameConverterProvider"/> implementation that resolves exercise and estate type ids to their data table instances.
	/// </summary>
	public class SaveGameConverter : ISaveGameConverterProvider, IExerciseProvider, IEstateTypeProvider
	{
		#region Constructors

		public SaveGameConverter() {
		}

		#endregion


		public IExerciseProvider ExerciseProvider {
			get { return this; }
		}

		public IEstateTypeProvider EstateTypeProvider {
			get { return this; }
		}

		public JsonConverter DefaultEnumConverter {
			// A new StringEnumConverter is created on each access, so enums are written by name;
			// EnumAliasConverter writes through it and falls back to it when reading.
			get { return new Newtonsoft.Json.Converters.StringEnumConverter (); }
		}

		public Exercise GetExercise(int id) {
			Exercise result;
			// Returns null for an unknown id; the JSON converters turn that null into a
			// JsonReaderException.
			if (DataTables.instance.exercises.TryGetValue(id, out result)) {
				return result;
			} else {
				return null;
			}
		}

		public EstateType GetEstateType(int id)
		{
			EstateType result;
			if (!DataTables.instance.estateTypes.TryGetValue(id, out result))
			{
				return null;
			}
			return result;
		}
	}
}
