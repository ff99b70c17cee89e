/*
 * Holds global debug switches as static fields, together with an alternate equipment HP cost
 * table; GameCoreGame sets gameLoaded and gamePassedLoading while loading the save.
 */
using Logic.Estate;

namespace Logic
{
	public static class DebugHacks
	{
        public static bool visitorCanUseAnyEquipment        = false;
        public static int  exerciseOverrideTime             = 0;
        /// <summary>
        /// Set to true only by a successful save load.
        /// </summary>
        public static bool gameLoaded                       = false;
        /// <summary>
        /// Set false at the start of LoadSaveGame and true once loading succeeds, is skipped, or
        /// there is no save game.
        /// </summary>
        public static bool gamePassedLoading                = false;
        public static bool questsBooster                    = false;
        public static bool tutorialRunning                  = false;
        public static bool fastEquipmentBreakage            = false;
        public static bool saveThisFrame                    = false;
        public static bool disableTutorialInit				= false;
        public static bool disablePasserbys				    = false;
        /// <summary>
        /// This is the only switch that starts out true.
        /// </summary>
        public static bool disableTrainers                  = true;

        /// <summary>
        /// Three entries, each built from a pair of integers for EquipmentUseHPCosts.
        /// </summary>
        public static EquipmentUseHPCosts[] fastEquipmentBreakageCosts = 
            new []
            {
                new EquipmentUseHPCosts( 30, 40 ),
                new EquipmentUseHPCosts( 40, 50 ),
                new EquipmentUseHPCosts( 50, 60 ),
            };
    }
}
