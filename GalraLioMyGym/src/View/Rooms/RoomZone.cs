/*
 * Describes a named area of a room, which is a point, a circle or a rectangle on the local x/z
 * plane at a given height. It draws random positions, and optionally a spread heading, from that
 * area for RoomConductor.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    [System.Serializable]
    public class RoomZone
    {
        public enum ZoneType
        {
            Point,
            Circle,
            Rect
        }

        /// <summary>
        /// Name of zone which covers whole room.
        /// </summary>
        public static string wholeRoom => "_room";

        public string name;
        public ZoneType type;
        public Vector2 position;
        public float height;
        [Range(0, 360)] public float heading;
        [Range(0, 360)] public float headingRandomizationAngle;
        public Vector2 size;

        public Vector3 GenerateRandomPointInsideZone()
        {
            switch (type)
            {
                case ZoneType.Point:
                    return new Vector3(position.x, height, position.y);
                case ZoneType.Circle:
                    // For a circle, size.x is the radius and size.y is not used.
                    var p = position + Random.insideUnitCircle * size.x;
                    return new Vector3(p.x, height, p.y);
                case ZoneType.Rect:
                    // For a rectangle, size is the full width and depth centred on position, so x
                    // spans position.x ± size.x / 2.
                    var q = position + new Vector2(size.x * (Random.value - 0.5f), size.y * (Random.value - 0.5f));
                    return new Vector3(q.x, height, q.y);
                // Any other type value yields the zero vector.
                default:
                    return default(Vector3);
            }
        }

        public Vector3 GenerateRandomPointInsideZone(out float heading)
        {
            // Spreads the heading over plus or minus half the randomization angle, then wraps with
            // %. C# % keeps the sign, so heading 0 with angle 40 can give -20 to 20, while heading
            // 350 with angle 40 gives 330 to 359 or 0 to 10.
            heading = headingRandomizationAngle > 0 ? (this.heading + headingRandomizationAngle * (Random.value - 0.5f)) % 360 : this.heading;
            return GenerateRandomPointInsideZone();
        }
    }
}
