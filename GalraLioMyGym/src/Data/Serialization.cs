/*
 * Provides the current save format version and a table that maps stored assembly and type name
 * pairs to the current person data and trigger classes.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Data
{
	public static class Serialization
	{
		/// <summary>
		/// A static readonly field rather than a const, so other assemblies read the value at run
		/// time instead of compiling it in.
		/// </summary>
		public static readonly int CurrentVersion = 28;
		
		/// <summary>
		/// Each person data class appears twice, under a short Data.Person name and under the full
		/// GalraLio.MyGym name. Each trigger appears under a bare name with an empty assembly and
		/// under its full name. Either spelling therefore resolves to the same type.
		/// </summary>
		public static readonly SerializationTypeMapping[] saveGameTypeMapping =
		{
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonData", typeof(PersonData)),
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonJuicerData", typeof(PersonJuicerData)),
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonSportsmanData", typeof(PersonSportsmanData)),
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonTrainerClientData", typeof(PersonTrainerClientData)),
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonTrainerData", typeof(PersonTrainerData)),
			new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonVisitorData", typeof(PersonVisitorData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonData", typeof(PersonData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonJuicerData", typeof(PersonJuicerData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonSportsmanData", typeof(PersonSportsmanData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonTrainerClientData", typeof(PersonTrainerClientData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonTrainerData", typeof(PersonTrainerData)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonVisitorData", typeof(PersonVisitorData)),
			new SerializationTypeMapping("", "LevelTrigger", typeof(LevelTrigger)),
			new SerializationTypeMapping("", "TimeTrigger", typeof(TimeTrigger)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Logic.Common.Triggers.LevelTrigger", typeof(LevelTrigger)),
			new SerializationTypeMapping("Assembly-CSharp", "GalraLio.MyGym.Logic.Common.Triggers.TimeTrigger", typeof(TimeTrigger)),
		};
	}
}
