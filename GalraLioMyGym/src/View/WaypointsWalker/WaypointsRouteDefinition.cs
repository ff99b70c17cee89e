/*
 * Holds the ordered array of Waypoint entries that forms one route, marked with the
 * ReorderableList attribute for inspector editing.
 */
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker
{
    [AddComponentMenu("Kingdom/View/Waypoints Walker/Waypoints Route Definition")]
    public class WaypointsRouteDefinition : MonoBehaviour
    {
        #region Inspector variables

		[ReorderableList]
		public Waypoint[]  waypointsList;

        #endregion
	}
}
