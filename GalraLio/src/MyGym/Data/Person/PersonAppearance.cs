using System;
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Indexes in BodyPart point into mesh and clothes sets chosen elsewhere.
	/// </summary>
	public class PersonAppearance
	{
		public BodyPart[] bodyParts;

		public Gender      gender;
		public Race        race;
		public VisibleMood visibleMood;
		public BodyType    bodyType;
		public ViewType    viewType;

		public enum Gender
		{
			Male,
			Female
		}

		public enum Race
		{
			White,
			Black
		}

		public enum VisibleMood
		{
			Default,
			SportsClub,
			Good,
			Neutral,
			Sad
		}

		/// <summary>
		/// A new visitor is Default (the zero value), grows Moderate and then Fit through the quest;
		/// trainers and sportsmen are Slim.
		/// </summary>
		public enum BodyType
		{
			Default,
			Moderate,
			Fit,
			Slim,
			Fat,
			Normal,
			Strong
		}

		public enum ViewType
		{
			Free,
			Talking,
			DailyQuest,
			IdleAndWorkout,
			Gym,
			Premium,
			Street,
			SportClub,
			Trainer,
			TrainerClient
		}

		public class BodyPart
		{
			public int meshIdx;
			public int clothesIdx;

			/// <summary>
			/// Enum order is kept in saved or table data only as far as values are read by name;
			/// reordering may still shift stored numbers.
			/// </summary>
			public enum PartType
			{
				Head,
				Torso,
				Legs
			}
		}
	}
}
