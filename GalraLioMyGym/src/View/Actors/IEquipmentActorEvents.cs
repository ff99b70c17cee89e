using GalraLio.MyGym.View.Actors.Events;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Assembly and upgrade moments of an equipment item, sent to every component on its object
    /// that listens for them.
    /// </summary>
    public interface IEquipmentActorEvents
    {
        void OnAssemblyStarted();
        void OnAssemblyComplete();
        void OnAssemblyCompleteConfirmed();
        void OnUpgraded(UpgradeEventData eventData);
    }
}
