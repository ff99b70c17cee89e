/*
 * Relays equipment assembly and upgrade callbacks to UnityEvents wired in the Inspector. The
 * interface is implemented explicitly, so these callbacks are reachable only through
 * IEquipmentActorEvents. The null-conditional invocation tolerates unassigned events.
 */
namespace GalraLio.MyGym.View.Actors.Events
{
    using UnityEngine.Events;

    [UnityEngine.AddComponentMenu("Kingdom/View/Actors/Events/Equipment Actor Events Handler")]
    [UnityEngine.DisallowMultipleComponent]
    public class EquipmentActorEventsHandler : UnityEngine.MonoBehaviour, IEquipmentActorEvents
    {
        public UnityEvent onAssemblyStarted;
        public UnityEvent onAssemblyComplete;
        public UnityEvent onAssemblyCompleteConfirmed;
        public UnityEvent onUpgraded;

        #region IEquipmentActorEvents

        void IEquipmentActorEvents.OnAssemblyStarted()
        {
            this.onAssemblyStarted?.Invoke();
        }

        void IEquipmentActorEvents.OnAssemblyComplete()
        {
            this.onAssemblyComplete?.Invoke();
        }

        void IEquipmentActorEvents.OnAssemblyCompleteConfirmed()
        {
            this.onAssemblyCompleteConfirmed?.Invoke();
        }

        /// <summary>
        /// The upgrade level in eventData is not forwarded, and onUpgraded listeners receive no
        /// arguments.
        /// </summary>
        void IEquipmentActorEvents.OnUpgraded(UpgradeEventData eventData)
        {
            this.onUpgraded?.Invoke();
        }

        #endregion IEquipmentActorEvents
    }
}
