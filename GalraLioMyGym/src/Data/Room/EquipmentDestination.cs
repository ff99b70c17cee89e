using System;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
	[Serializable]
	public class EquipmentDestination : Destination
	{
		/// <summary>
		/// Default tier -1 and distance multiplier 0 unlike PersonDestination's 1; equipmentInfo
		/// must be non-null.
		/// </summary>
		public EquipmentDestination(IEquipmentInfo equipmentInfo, int exerciseTier = -1, float distanceMultiplier = 0) : base(distanceMultiplier)
		{
			EquipmentId = equipmentInfo.id;
			ExerciseTier = exerciseTier;
		}
		public int ExerciseTier { get; }
		/// <summary>
		/// Settable, unlike ExerciseTier, so the target equipment can be changed after
		/// construction.
		/// </summary>
		public int EquipmentId { get; set; }

		/// <summary>
		/// When set, the character goes to (and looks at) the equipment's nearest navigation point
		/// whose name starts with this prefix, instead of an exercise approach point.
		/// </summary>
		public string NavPointNamePrefix { get; set; }

		public override bool IsDynamic => true;
	}
}
