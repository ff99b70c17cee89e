namespace GalraLio.MyGym.View
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Activates <see cref="objectToActivate"/> after <see cref="activationDelay"/> seconds.
    /// </summary>
    [AddComponentMenu("Kingdom/View/Actions/Delayed Activator")]
    public class DelayedActivator : MonoBehaviour
    {
        /// <summary>
        /// Object to activate.
        /// </summary>
        [SerializeField]
        protected GameObject objectToActivate;

        /// <summary>
        /// Time before activation.
        /// </summary>
        [SerializeField]
        protected float activationDelay = 1f;

        private void Start()
        {
            // With a null target nothing is activated and no coroutine is started.
            if (objectToActivate != null)
            {

                // A delay of zero or less activates right away in Start instead of waiting a
                // frame.
                if (activationDelay > 0)
                {
                    StartCoroutine(ActivateJob());
                }
                else
                {
                    objectToActivate.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Coroutine job for activation.
        /// </summary>
        /// <returns></returns>
        private IEnumerator ActivateJob()
        {
            if (activationDelay > 0)
            {
                yield return new WaitForSeconds(activationDelay);
            }

            // The target may have been destroyed during the wait, so it is checked again here.
            if (objectToActivate != null)
            {
                objectToActivate.SetActive(true);
            }
        }
    }
}
