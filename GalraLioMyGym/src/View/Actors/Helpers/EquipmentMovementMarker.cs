/*
 * Positions and toggles four edge markers around a piece of equipment. UpdateSize rotates the
 * marker root by heading and places the markers at half the footprint. UpdateState shows a marker
 * only where the placement leaves room on that side of the room bounds, and hides both markers of
 * an axis for wall-mounted equipment with certain headings.
 */
namespace GalraLio.MyGym.View.Actors.Helpers
{
    using MyGym.Rooms;
    using UnityEngine;

    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Equipment Movement Marker")]
    [ExecuteInEditMode]
    public class EquipmentMovementMarker : MonoBehaviour
    {
        public GameObject minXMarker = null;
        public GameObject maxXMarker = null;
        public GameObject minYMarker = null;
        public GameObject maxYMarker = null;

        public void UpdateSize(Vector2 size, int heading, float additionalRotation)
        {
            // Each heading step is a quarter turn in the negative direction. For example, heading
            // 1 with an extra 15 degrees gives a yaw of -105 degrees.
            this.transform.localRotation = Quaternion.Euler(0f, -(heading * 90f) - additionalRotation, 0f);

            // A zero size leaves the markers where they are.
            if (size.sqrMagnitude > Mathf.Epsilon)
            {
                Vector2 halfSize = size * 0.5f;
                if (minXMarker != null)
                {
                    // For a size of (4,2), the min-X marker goes to (2,0,0) and the max-X marker
                    // to (-2,0,0), while the Y markers go to z = 1 and z = -1. The room's y axis
                    // maps to local z.
                    minXMarker.transform.localPosition = new Vector3(halfSize.x, 0f, 0f);
                }

                if (minYMarker != null)
                {
                    minYMarker.transform.localPosition = new Vector3(0, 0f, halfSize.y);
                }

                if (maxXMarker != null)
                {
                    maxXMarker.transform.localPosition = new Vector3(-halfSize.x, 0f, 0f);
                }

                if (maxYMarker != null)
                {
                    maxYMarker.transform.localPosition = new Vector3(0f, 0f, -halfSize.y);
                }
            }
        }

        public void UpdateState(MyGym.Data.Room.EquipmentPlacement placement,
            RoomCoordinates size, RoomCoordinates roomSize, bool wallMounted)
        {
            var heading = placement.Heading;
            // The footprint is swapped according to heading before it is compared with the room
            // size.
            var orientedSize = size.GetOrientedSize(heading);

            // pin around x axis
            if (wallMounted && (heading == 1 || heading == 3))
            {
                if (minXMarker != null) minXMarker.SetActive(false);
                if (maxXMarker != null) maxXMarker.SetActive(false);
            }
            else
            {
                // The min marker shows when there are cells below the placement's x position,
                // which means x is above 0.
                var minCond = placement.Position.x > 0;
                if (minXMarker != null)
                {
                    // SetActive is called only when the state changes.
                    if (minXMarker.activeSelf != minCond)
                    {
                        minXMarker.SetActive(minCond);
                    }
                }

                // Example: with a room width of 10, x at 7 and an oriented width of 3, the test is
                // 10 < 10, which is false, so the max marker hides.
                var maxCond = placement.Position.x + orientedSize.x < roomSize.x;
                if (maxXMarker != null)
                {
                    if (maxXMarker.activeSelf != maxCond)
                    {
                        maxXMarker.SetActive(maxCond);
                    }
                }
            }

            // pin around y axis
            if (wallMounted && (heading == 0 || heading == 2))
            {
                if (minYMarker != null) minYMarker.SetActive(false);
                if (maxYMarker != null) maxYMarker.SetActive(false);
            }
            else
            {
                var minCond = placement.Position.y > 0;
                if (minYMarker != null)
                {
                    if (minYMarker.activeSelf != minCond)
                    {
                        minYMarker.SetActive(minCond);
                    }
                }

                var maxCond = placement.Position.y + orientedSize.y < roomSize.y;
                if (maxYMarker != null)
                {
                    if (maxYMarker.activeSelf != maxCond)
                    {
                        maxYMarker.SetActive(maxCond);
                    }
                }
            }
        }
    }
}
