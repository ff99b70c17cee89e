using System;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.JuiceBar
{
    /// <summary>Saved state of one juice being made: which juice, and the timer until it is ready.</summary>
    public class JuiceOrder
    {
        public StorableType id;
        public TimerFloat time;

        public JuiceOrder()
        {
        }

        public JuiceOrder(StorableType id, TimeSpan timeToMake)
        {
            this.id = id;
            time = new TimerFloat((float)timeToMake.TotalSeconds);
        }
    }
}
