/*
 * Reasons a room can't expand: a level gate, the max expand level, or wall equipment.
 */
namespace GalraLio.MyGym.View.Rooms
{
	public enum CannotExpandReason
	{
		AvailableAtLevel,
		AtMaxExpandLevel,
		BlockedByWallEquipment
	}
}
