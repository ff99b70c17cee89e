/*
 * Carries an upgrade level as EventSystem event data. The base is given a null event system.
 */
namespace GalraLio.MyGym.View.Actors.Events
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class UpgradeEventData : BaseEventData
    {
        public int upgradeLevel { get; private set; }

        public UpgradeEventData(int upgradeLevel) : base(null)
        {
            this.upgradeLevel = upgradeLevel;
        }
    }
}
