/*
 * Quarter-turn clockwise rotations: the value times 90 gives degrees, so By180Clockwise (2) is
 * 180.
 */
namespace GalraLio.Shared.Utils
{
    public enum Rotation
    {
        Absent = 0,
        By90Clockwise,
        By180Clockwise,
        By270Clockwise,
    }
}
