/*
 * Event data carrying an upgrade level; it passes null as the event system to BaseEventData.
 */
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors.Events
{
    public class UpgradeEventData : BaseEventData
    {
        public int upgradeLevel { get; private set; }

        public UpgradeEventData(int upgradeLevel)
            : base(null)
        {
            this.upgradeLevel = upgradeLevel;
        }
    }
}
