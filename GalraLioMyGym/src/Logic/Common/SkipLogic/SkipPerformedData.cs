/*
 * Pairs the seconds left with the cost of a skip as a mutable value type.
 */
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;

namespace GalraLio.MyGym.Logic.Common.SkipLogic {
    public struct SkipPerformedData {
        public int DurationSecondsLeft { get; set; }

        public int SkipCost { get; set; }
        
    }
    
}
