/*
 * Places and toggles four edge markers around a piece of equipment in a room. UpdateSize rotates
 * the marker root by the heading and moves each marker to half the footprint along local x or z.
 * UpdateState shows a marker only on sides where room space remains beyond the equipment, and
 * hides one axis entirely for wall-mounted equipment facing along it. Markers left unassigned are
 * skipped, and the component also runs in edit mode.
 */
using GalraLio.MyGym.Data.Room;

using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Helpers
{
    [DisallowMultipleComponent, ExecuteInEditMode]
    [AddComponentMenu("Kingdom/View/Equipment Movement Marker")]
    public class EquipmentMovementMarker : MonoBehaviour
    {
        public GameObject minXMarker;
        public GameObject maxXMarker;

        public GameObject minYMarker;
        public GameObject maxYMarker;

        public void UpdateSize(Vector2 size, int heading, float additionalRotation)
        {
            // Heading counts quarter turns: heading 1 with additionalRotation 10 gives a Y
            // rotation of -100 degrees.
            transform.localRotation = Quaternion.Euler(0, -(heading * 90 + additionalRotation), 0);

            // A zero size leaves marker positions unchanged; only the rotation is applied.
            if (size.sqrMagnitude > Mathf.Epsilon)
            {
                // The size's y maps to local z: size (4, 2) puts the x markers at -2 and 2 and the
                // y markers at z -1 and 1.
                Vector2 halfSize = size * 0.5f;

                if (minXMarker != null)
                {
                    minXMarker.transform.localPosition = new Vector3(-halfSize.x, 0.0f, 0.0f);
                }
                if (minYMarker != null)
                {
                    minYMarker.transform.localPosition = new Vector3(0.0f, 0.0f, -halfSize.y);
                }

                if (maxXMarker != null)
                {
                    maxXMarker.transform.localPosition = new Vector3(halfSize.x, 0.0f, 0.0f);
                }
                if (maxYMarker != null)
                {
                    maxYMarker.transform.localPosition = new Vector3(0.0f, 0.0f, halfSize.y);
                }
            }
        }

        public void UpdateState(EquipmentPlacement placement, RoomCoordinates size, RoomCoordinates roomSize, bool wallMounted)
        {
            int heading = placement.heading;
            // The far-edge checks use the size turned to the heading, not the raw size.
            RoomCoordinates orientedSize = size.GetOrientedSize(heading);

            // Wall-mounted equipment at heading 1 or 3 hides both x markers; otherwise x markers
            // follow the free space.
            if (!wallMounted || (heading != 3 && heading != 1))
            {
                bool xMinMarkerNeeded = placement.position.x > 0;
                // activeSelf is compared first so SetActive is called only when visibility
                // changes.
                if (minXMarker != null && minXMarker.activeSelf != xMinMarkerNeeded)
                {
                    minXMarker.SetActive(xMinMarkerNeeded);
                }

                // Example: x 3, oriented width 2 and room width 6 give 5 < 6, so the marker shows;
                // at x 4 the sum is 6 and it hides.
                bool xMaxMarkerNeeded = placement.position.x + orientedSize.x < roomSize.x;
                if (maxXMarker != null && maxXMarker.activeSelf != xMaxMarkerNeeded)
                {
                    maxXMarker.SetActive(xMaxMarkerNeeded);
                }
            }
            else
            {
                if (minXMarker != null) minXMarker.SetActive(false);
                if (maxXMarker != null) maxXMarker.SetActive(false);
            }
            // Wall-mounted equipment at heading 0 or 2 hides both y markers.
            if (!wallMounted || (heading != 0 && heading != 2))
            {
                bool yMinMarkerNeeded = placement.position.y > 0;
                if (minYMarker != null && minYMarker.activeSelf != yMinMarkerNeeded)
                {
                    minYMarker.SetActive(yMinMarkerNeeded);
                }

                bool yMaxMarkerNeeded = placement.position.y + orientedSize.y < roomSize.y;
                if (maxYMarker != null && maxYMarker.activeSelf != yMaxMarkerNeeded)
                {
                    maxYMarker.SetActive(yMaxMarkerNeeded);
                }
            }
            else
            {
                if (minYMarker != null) minYMarker.SetActive(false);
                if (maxYMarker != null) maxYMarker.SetActive(false);
            }
        }
    }
}
