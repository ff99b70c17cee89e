/*
 * Spins the object about its z axis at a set speed, independent of frame rate.
 */
namespace GalraLio.MyGym.View
{
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    /// Constantly rotates attached object.
    /// </summary>
    public class Rotator : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        protected float rotationsPerMinute = 20f;

        [SerializeField, EditorAssigned] 
        protected bool clockwise;

        [UsedImplicitly]
        public void Update()
        {
            // Multiplying rotationsPerMinute by 6 gives degrees per second, so 20 gives 120;
            // clockwise flips the sign of the angle.
            transform.Rotate(Vector3.forward, 360f / 60f * rotationsPerMinute * GalraLio.Time.deltaTime * (clockwise ? -1 : 1));
        }
    }
}
