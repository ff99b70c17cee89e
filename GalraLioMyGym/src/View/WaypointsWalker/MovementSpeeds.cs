/*
 * A serializable inspector entry that pairs a named move speed with an animation rate multiplier,
 * each defaulting to 1.
 */
namespace GalraLio.MyGym.View.WaypointsWalker
{
	[System.Serializable]
	public class MovementSpeeds
	{
		/// <summary>Name of movement speeds (and its description).</summary>
		public string name;
		/// <summary>Move speed multiplier (meters per second).</summary>
		public float moveSpeed = 1f;
		/// <summary>Animation speed multiplier (affects only the rate of animation).</summary>
		public float animMultiplier = 1f;
	}

}
