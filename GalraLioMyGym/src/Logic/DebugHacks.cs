/*
 * Global static switches and tuning values for debug behaviour, read and written directly by other
 * code; every flag starts off.
 */
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic
{
    public static class DebugHacks
    {
        public static bool visitorCanUseAnyEquipment = false;
        public static bool gamePassedLoading = false;
        public static bool tutorialRunning = false;
        public static bool questsBooster = false;
        public static bool fastEquipmentBreakage = false;
        /// <summary>
        /// Three HP cost ranges, each 10 wide, rising from 30–40 through 40–50 to 50–60.
        /// </summary>
        public static EquipmentUseHPCosts[] fastEquipmentBreakageCosts = new EquipmentUseHPCosts[3]
        {
            new EquipmentUseHPCosts(minHPCost: 30, maxHPCost: 40), new EquipmentUseHPCosts(minHPCost: 40, maxHPCost: 50), new EquipmentUseHPCosts(minHPCost: 50, maxHPCost: 60)
        };
        /// <summary>
        /// Starts at 2 and is read elsewhere as a float rate.
        /// </summary>
        public static float autoPlayRate = 2;
        public static bool saveThisFrame = false;
        public static bool disablePasserbys = false;
        public static bool disableTrainers = false;
        public static int forcedTrainerLevel = 0;
    }
}
