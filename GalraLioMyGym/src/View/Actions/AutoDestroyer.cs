using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    /// <summary>
    /// Simple component that destroys the game object which this component is attached to
    /// at first frame update, immediately when in edit mode.
    /// </summary>
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    class AutoDestroyer : MonoBehaviour
    {
        /// <summary>
        /// In edit mode Destroy is not allowed, so the object is removed at once. In play mode it
        /// goes at the end of the frame.
        /// </summary>
        void Update()
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
