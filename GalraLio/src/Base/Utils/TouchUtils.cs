using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Galralio.Base.Utils
{
    /// <summary>
    /// Finds what lies under a screen position: UI elements through the event system's raycasters,
    /// scene objects through a physics ray from the main camera.
    /// </summary>
    public static class TouchUtils
    {
        /// <summary>
        /// The nearest UI element under the position that carries a T (on itself or a parent), or
        /// null when there is none or no event system.
        /// </summary>
        public static T GetComponentInUi<T>(this Vector2 position) where T : class
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
                return null;

            var results = new List<RaycastResult>();
            eventSystem.RaycastAll(new PointerEventData(eventSystem) { position = position }, results);
            foreach (var result in results)
            {
                if (result.gameObject == null)
                    continue;
                var component = result.gameObject.GetComponentInParent<T>();
                if (component != null)
                    return component;
            }
            return null;
        }

        /// <summary>
        /// Every T on the scene objects that the main camera's ray through the position hits, and on
        /// their parents; empty when there is no main camera.
        /// </summary>
        public static List<T> GetTouchedComponentsInParent<T>(Vector2 position) where T : class
        {
            var found = new List<T>();
            var camera = Camera.main;
            if (camera == null)
                return found;

            foreach (var hit in Physics.RaycastAll(camera.ScreenPointToRay(position)))
            {
                for (var t = hit.transform; t != null; t = t.parent)
                {
                    foreach (var component in t.GetComponents<T>())
                    {
                        if (!found.Contains(component))
                            found.Add(component);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Where the main camera's ray through the screen position first hits an object on one of
        /// the layers of the mask; null when nothing there is hit or there is no main camera.
        /// </summary>
        public static Vector3? HitPoint(Vector2 screenPosition, int layerMask)
        {
            var camera = Camera.main;
            if (camera == null)
                return null;

            Vector3? point = null;
            var nearest = float.MaxValue;
            foreach (var hit in Physics.RaycastAll(camera.ScreenPointToRay(screenPosition)))
            {
                if (hit.transform == null || (layerMask & (1 << hit.transform.gameObject.layer)) == 0 || hit.distance >= nearest)
                    continue;
                nearest = hit.distance;
                point = hit.point;
            }
            return point;
        }

        /// <summary>
        /// The first T found on the scene objects under the position (through the UI), or null.
        /// </summary>
        public static T GetTouchedThroughComponent<T>(Vector2 position) where T : class
        {
            return GetTouchedComponentsInParent<T>(position).FirstOrDefault();
        }
    }
}
