/*
 * Serializable pair of an equipment id and an iteration count for a tutorial exercise.
 */
using System;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	[Serializable]
	public struct ExerciseInfo
	{
		public int iterations;

		public int equipId;
	}
}
