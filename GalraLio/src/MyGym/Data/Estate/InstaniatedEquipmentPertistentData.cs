using System.Collections.Generic;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Data.Estate {
    /// <summary>
    /// Wrapper for saving the list of placed equipment.
    /// </summary>
    public struct EquipmentPersistentData {
        public List<EquipmentData> equipmentData;
    }

    /// <summary>
    /// Ordinal values may be persisted with equipment data; add new states at the end.
    /// </summary>
    public enum EquipmentState {
        Idle, // equipment in working place and ready
        ShopMode, // equipment is in shop mode, 
        WorkPending, // equipment is ready for using client (client selected, but still waiting to go to the equipment)
        Working, // equipment is in use right now, client moving to place or playing animation
        Waiting, // client is in queue and waiting to be invited
        Repairing, // equipment is under repair
        Assembling, // equipment is under assembly
        AssemblyComplete, // equipment assembly complete, but need click to continue using
        Broken, // equipment is broken
        /// <summary>
        /// The broken states run in order: Broken, then BrokenHelpRequested, then
        /// BrokenHelpReceived, before a full repair.
        /// </summary>
        BrokenHelpRequested,// equipment broken and help is requested at the moment
        BrokenHelpReceived,// equipment fixed by friend but not repaired completely
        Locked
    }
}
