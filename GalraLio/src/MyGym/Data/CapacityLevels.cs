/*
 * Two CSV-mapped row types whose CSVName attributes give the column headers: CapacityLevels pairs
 * a style level with a capacity, and Costume ties a texture id and mesh id to a view type, body
 * part, gender and race, with anyViewType and anyRace flags beside the specific values.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
	public class CapacityLevels
	{
		[CSVName("style level")]
		public int level;
		[CSVName("Capacity")]
		public int capacity;
	}

	public class Costume
	{
		[CSVName("Any View Type")]
		public bool anyViewType;
		[CSVName("View Type")]
		public Person.PersonAppearance.ViewType viewType;
		[CSVName("View Type Index")]
		public int viewTypeIndex;
		[CSVName("Part Type")]
		public Person.PersonAppearance.BodyPart.PartType partType;
		[CSVName("Gender")]
		public Person.PersonAppearance.Gender gender;
		[CSVName("Any Race")]
		public bool anyRace;
		[CSVName("Race")]
		public Person.PersonAppearance.Race race;
		[CSVName("Texture Id")]
		public int textureId;
		[CSVName("Mesh Id")]
		public int meshId;
	}
}
