using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Helpers for finding objects and components by name in the scene hierarchy and for setting
    /// up objects built at run time.
    /// </summary>
    public static class GameObjectExtension {
        /// <summary>The component T of the scene object with this name, or null.</summary>
        public static T FindComponent<T>(this string objectName) where T : class {
            var go = GameObject.Find(objectName);
            return go != null ? go.GetComponent<T>() : null;
        }

        /// <summary>
        /// The component T of the object itself when it bears the name, else of its descendant
        /// with that name (see TransformExtension.FindDeepChild); null when there is none.
        /// </summary>
        public static T GetComponentInSelfOrChild<T>(this GameObject go, string name) where T : class {
            if (go == null) {
                return null;
            }
            if (go.name == name) {
                return go.GetComponent<T>();
            }
            return go.transform.GetComponentInChild<T>(name);
        }

        /// <summary>The component T of the object's descendant with this name (see TransformExtension.GetComponentInChild).</summary>
        public static T GetComponentInChild<T>(this GameObject go, string childName) where T : class {
            return go != null ? go.transform.GetComponentInChild<T>(childName) : null;
        }

        /// <summary>The scene path of the object, e.g. "/A/B" (see TransformExtension.GetScenePath).</summary>
        public static string GetScenePath(this GameObject go) {
            return go.transform.GetScenePath();
        }

        /// <summary>The descendant object with this name, or null.</summary>
        public static GameObject FindChild(this GameObject go, string name) {
            if (go == null) {
                return null;
            }
            var child = go.transform.FindDeepChild(name);
            return child != null ? child.gameObject : null;
        }

        /// <summary>Every descendant with this name, depth-first.</summary>
        public static IEnumerable<Transform> FindDeepChilds(this Transform transform, string name) {
            if (transform == null) {
                yield break;
            }
            foreach (Transform child in transform) {
                if (child.name == name) {
                    yield return child;
                }
                foreach (var deeper in FindDeepChilds(child, name)) {
                    yield return deeper;
                }
            }
        }

        /// <summary>Puts every sprite renderer of the object and its children on the sorting layer.</summary>
        public static void SetSpriteRenderersSortingLayer(this GameObject go, int sortingLayerId) {
            if (go == null) {
                return;
            }
            foreach (var spriteRenderer in go.GetComponentsInChildren<SpriteRenderer>(true)) {
                spriteRenderer.sortingLayerID = sortingLayerId;
            }
        }

        /// <summary>
        /// Marks an object built outside play mode (and its children when recursive) so that it is
        /// not saved with the scene and cannot be edited; in play mode nothing changes.
        /// </summary>
        public static void SetNoSaveFlags(this GameObject go, bool recursive = true) {
            if (go == null || Application.isPlaying) {
                return;
            }
            const HideFlags flags = HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
            go.hideFlags |= flags;
            go.transform.hideFlags |= flags;
            if (recursive) {
                foreach (Transform child in go.transform) {
                    SetNoSaveFlags(child.gameObject, true);
                }
            }
        }

        /// <summary>Destroys the object: at the end of the frame in play mode, at once otherwise.</summary>
        public static void DestroyNowOrLater(this GameObject go) {
            if (go == null) {
                return;
            }
            if (Application.isPlaying) {
                Object.Destroy(go);
            } else {
                Object.DestroyImmediate(go);
            }
        }

        public static RectTransform rectTransform(this Transform transform) {
            return transform as RectTransform;
        }
    }
}
