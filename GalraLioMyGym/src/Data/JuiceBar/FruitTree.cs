using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Data.JuiceBar
{
    /// <summary>Saved state of one fruit tree: unlocked or not, its ripe fruits and the time until it is full.</summary>
    public class FruitTree
    {
        public bool unlocked;
        public int numFruits;
        /// <summary>Runs until the tree is full again; null when it is full (or cannot grow).</summary>
        public TimerFloat maxFruitsRegenTimer;
    }
}
