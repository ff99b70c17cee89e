/*
 * Forwards 3D trigger enter and exit callbacks to two inspector UnityEvents, without passing on
 * which collider caused them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/Trigger Handler")]
    public class TriggerHandler : MonoBehaviour
    {
        public UnityEvent onTriggerEnter;
        public UnityEvent onTriggerExit;

        private void OnTriggerEnter(Collider other)
        {
            onTriggerEnter.Invoke();
        }

        private void OnTriggerExit(Collider other)
        {
            onTriggerExit.Invoke();
        }
    }
}
