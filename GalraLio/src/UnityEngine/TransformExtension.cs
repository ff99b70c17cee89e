using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine {
    /// <summary>
    /// Transform Extension for UnityEngine.Transform.
    /// This class contain extension methods with enumerators
    /// </summary>
    public static class TransformExtension {
        /// <summary>
        /// Set Gameobject layer to Transform and childs
        /// </summary>
        /// <param name="transform">
        /// A <see cref="Transform"/>
        /// </param>
        /// <param name="layer">
        /// A <see cref="System.Int32"/>
        /// </param>
        public static void SetLayerRecursive(this Transform transform, int layer) {
            if (transform == null) {
                return;
            }

            // Depth-first: the parent's layer is set before its children's.
            transform.gameObject.layer = layer;
            foreach (Transform t in transform) {
                SetLayerRecursive(t, layer);
            }
        }

        /// <summary>
        /// Search component inside Transform childs
        /// </summary>
        /// <typeparam name="T">
        /// Type of component
        /// </typeparam>
        /// <param name="transform">
        /// Parent transform
        /// </param>
        /// <param name="childName">
        /// Name of child
        /// </param>
        /// <returns>
        /// Component or null
        /// </returns>
        public static T GetComponentInChild<T>(this Transform transform, string childName) where T : class {
            if (transform == null || childName == null) {
                return default(T);
            }

            var child = FindDeepChild(transform, childName);
            if (child != null)
            {
                return child.GetComponent<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Recursive search child with childName
        /// </summary>
        /// <param name="transform">
        /// Parent transform
        /// </param>
        /// <param name="childName">
        /// Name of child
        /// </param>
        /// <returns>
        /// Childer transform or null
        /// </returns>
        public static Transform FindDeepChild(this Transform transform, string childName) {
            if (transform == null || childName == null) {
                return null;
            }

            // Transform.Find checks direct children first, and also accepts "a/b" paths. Deeper
            // levels are searched depth-first after that, so a direct child always wins over a
            // deeper match with the same name.
            var tChild = transform.Find(childName);
            if (tChild != null) {
                return tChild;
            }

            foreach (Transform child in transform) {
                tChild = FindDeepChild(child, childName);
                if (tChild != null) {
                    return tChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Search all childs with tag in transform
        /// </summary>
        /// <param name="transform">
        /// A <see cref="Transform"/>
        /// </param>
        /// <param name="tag">
        /// A <see cref="string"/>
        /// </param>
        /// <returns>
        /// A <see cref="IEnumerable<GameObject>"/>
        /// </returns>
        public static IEnumerable<GameObject> FindDeepChildsWithTag(this Transform transform, string tag) {
            if (transform == null || tag == null) {
                yield break;
            }

            // Yields in pre-order: each matching child comes before its matching descendants. The
            // root itself is never tested.
            foreach (Transform child in transform) {
                if (child == null || child.gameObject == null) {
                    continue;
                }

                if (child.gameObject.CompareTag(tag)) {
                    yield return child.gameObject;
                }

// ReSharper disable once TailRecursiveCall
                foreach (var c in FindDeepChildsWithTag(child, tag)) {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Behaves the same as FindDeepChildsWithTag. Nested iterators cost time in proportion to
        /// depth for each item yielded.
        /// </summary>
        public static IEnumerable<GameObject> EnumerateDeepChildsWithTag(this Transform transform, string tag) {
            if (transform == null || tag == null) {
                yield break;
            }

            foreach (Transform child in transform) {
                if (child == null || child.gameObject == null) {
                    continue;
                }

                if (child.gameObject.CompareTag(tag)) {
                    yield return child.gameObject;
                }

                // ReSharper disable once TailRecursiveCall
                foreach (var subChild in EnumerateDeepChildsWithTag(child, tag)) {
                    yield return subChild;
                }
            }
        }

        /// <summary>
        /// Search list of childs in Transform
        /// </summary>
        /// <typeparam name="T">
        /// Type of components
        /// </typeparam>
        /// <param name="transform">
        /// Paren Transform
        /// </param>
        /// <param name="tag">
        /// Tag found childs
        /// </param>
        /// <param name="reserve">
        /// Preallocated spase for list
        /// </param>
        /// <returns>
        /// List of components
        /// </returns>
        public static List<T> GetComponentsInChildsForObjectsWithTag<T>(this Transform transform, string tag, int reserve = 16) {
            // A null transform or tag gives an empty list. GetComponentsInChildren also looks at
            // descendants, so components under nested tagged objects are added more than once.
            var foundChildren = transform.EnumerateDeepChildsWithTag(tag);
            var result = new List<T>(reserve);

            foreach (var child in foundChildren) {
                var components = child.GetComponentsInChildren<T>();
                if (components != null) {
                    result.AddRange(components);
                }
            }

            return result;
        }

        /// <summary>
        /// Obtains all child transforms with names that starts with given prefix (but checks only first level children).
        /// </summary>
        /// <param name="transform">The parent transform.</param>
        /// <param name="prefix">The prefix string.</param>
        /// <returns>Enumerator for all child transforms with names starting with <paramref name="prefix"/> on the first level of hierarchy.</returns>
        public static IEnumerable<Transform> GetChildsWithNamePrefix(this Transform transform, string prefix) {
            // An empty prefix yields nothing rather than every child. Only direct children are
            // checked, and the comparison is culture-sensitive.
            if (transform == null || prefix == null || prefix == string.Empty) {
                yield break;
            }

            foreach (Transform child in transform) {
                if (child.name.StartsWith(prefix)) {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Retrieves the scene path for this transform.
        /// </summary>
        /// <param name="transform">The transform to obtain the scene path for.</param>
        public static string GetScenePath(this Transform transform) {
            // Throws on a null transform. For example, a child "B" under root "A" gives "/A/B".
            Transform curTransform = transform;
            string path = "/" + curTransform.name;
            while (curTransform.parent != null) {
                curTransform = curTransform.parent;
                path = "/" + curTransform.name + path;
            }

            return path;
        }
    }
}
