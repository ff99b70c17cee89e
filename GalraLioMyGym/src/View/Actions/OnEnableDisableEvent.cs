/*
 * Forwards this object's enable and disable lifecycle callbacks to two inspector-assigned
 * UnityEvents, and skips either one when it is null.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/On Enable Disable Event")]
    public class OnEnableDisableEvent : MonoBehaviour
    {
        public UnityEvent onEnable;
        public UnityEvent onDisable;

        /// <summary>
        /// Also fires on the first activation, right after Awake.
        /// </summary>
        private void OnEnable()
        {
            if (onEnable != null)
                onEnable.Invoke();
        }

        private void OnDisable()
        {
            if (onDisable != null)
                onDisable.Invoke();
        }
    }
}
