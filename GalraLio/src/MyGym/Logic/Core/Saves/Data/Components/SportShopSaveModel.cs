/*
 * Stores sport shop cooldown timers and cooldown stack info, both keyed by int.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Sport;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent( "SportShopSaveData" )]
    public class SportShopSaveModel : IComponentSave
    {
        public Dictionary<int, TimerFloat> cooldownTimers = new Dictionary<int, TimerFloat>();
        public Dictionary<int, CooldownStackInfo> stackInfosData = new Dictionary<int, CooldownStackInfo>();
    }
}
