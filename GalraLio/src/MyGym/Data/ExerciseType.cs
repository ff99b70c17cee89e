using System;

namespace GalraLio.MyGym.Data
{
	/// <summary>
	/// Type of group exercise
	/// </summary>
	public enum ExerciseType
	{
		/// <summary>
		/// Unknown is last and acts as the fallback for unrecognized data.
		/// </summary>
		Cardio,
		Torso,
		Arms,
		Legs,
		Unknown
	}
}
