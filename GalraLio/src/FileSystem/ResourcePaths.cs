/*
 * Holds the resource names and file paths that the game loads and writes. These are balance table
 * names under one resource folder, the save and settings file names, the folder and name of the
 * save key and demo save resources, and the network data file. Full paths are properties joined
 * with Application.persistentDataPath on each access rather than stored fields, so they are read
 * only when used.
 */
using System.IO;
using UnityEngine;

namespace FileSystem
{
    /// <summary>
    /// Names of the game's resources (loaded with Resources.Load, so without extension) and
    /// paths of its files under the persistent data folder.
    /// </summary>
    public static class ResourcePaths
    {
        /// <summary>The balance tables: CSV text assets, and the balance settings as JSON.</summary>
        public static class BalanceTables
        {
            /// <summary>
            /// Ends in a slash so that each name below concatenates into a resource path, e.g.
            /// Folder + "balance" gives "BalanceTables/balance".
            /// </summary>
            private const string Folder = "BalanceTables/";

            /// <summary>
            /// These are static readonly strings built from Folder when the class is first used.
            /// Each is the table's name inside the folder, with no extension.
            /// </summary>
            public static readonly string balance = Folder + "balance";
            public static readonly string equipmentShop = Folder + "equipmentShop";
            public static readonly string decorShop = Folder + "decorShop";
            public static readonly string bankShop = Folder + "bankShop";
            public static readonly string resourceShop = Folder + "resourceShop";
            public static readonly string wallFloorShop = Folder + "wallFloorShop";
            public static readonly string expand = Folder + "expand";
            public static readonly string playerLevels = Folder + "playerLevels";
            public static readonly string storageCapacity = Folder + "storageCapacity";
            public static readonly string costumes = Folder + "costumes";
            public static readonly string dailyBonusRewards = Folder + "dailyBonusRewards";
            public static readonly string dailyBonusDays = Folder + "dailyBonusDays";
            public static readonly string clubStyle = Folder + "clubStyle";
            public static readonly string capacityLevels = Folder + "capacityLevels";
            public static readonly string estateTypes = Folder + "estateTypes";
            public static readonly string equipmentUpgrades = Folder + "equipmentUpgrades";
            public static readonly string exercises = Folder + "exercises";
            public static readonly string personFirstNames = Folder + "personFirstNames";
            public static readonly string personLastNames = Folder + "personLastNames";
            public static readonly string trainerNames = Folder + "trainerNames";
            public static readonly string sportExercises = Folder + "sportExercises";
            public static readonly string sportsmen = Folder + "sportsmen";
            public static readonly string sportsmenStorageCapacity = Folder + "sportsmenStorageCapacity";
            public static readonly string sportCostumes = Folder + "sportCostumes";
            public static readonly string personsPhrases = Folder + "personsPhrases";
            public static readonly string laneQuestsCount = Folder + "laneQuestsCount";
            public static readonly string resourcesInfo = Folder + "resourcesInfo";
            public static readonly string promoPurchases = Folder + "promoPurchases";
            public static readonly string rankAchievements = Folder + "rankAchievements";
            public static readonly string rankReward = Folder + "rankReward";
            public static readonly string juiceRecipes = Folder + "juiceRecipes";
            public static readonly string fruitTrees = Folder + "fruitTrees";
            public static readonly string trainerLevels = Folder + "trainerLevels";
            public static readonly string trainersUnlocks = Folder + "trainersUnlocks";

            /// <summary>The in-app purchase table of the store the game is built for.</summary>
            public static readonly string iap = Folder + "iap";
        }

        /// <summary>Files kept between runs, and the resources that seed them.</summary>
        public static class Persistent
        {
            /// <summary>
            /// These are bare file names; the full-path properties below join some of them with the
            /// persistent data folder.
            /// </summary>
            public const string saveFileName = "save.dat";
            public const string saveGameFileName = "savegame.dat";
            public const string saveGameFriendFileName = "savegame_friend.dat";
            /// <summary>
            /// settings.json is only a file name here, and none of the full-path properties in this
            /// class use it.
            /// </summary>
            public const string settings = "settings.json";

            /// <summary>Resource folders (with the trailing separator) and resource names inside them.</summary>
            public const string keysResFolder = "Keys/";
            /// <summary>
            /// SavePacker loads keysResFolder + saveGameKeyResource, i.e. "Keys/saveGameKey", as a
            /// TextAsset and throws when it is missing.
            /// </summary>
            public const string saveGameKeyResource = "saveGameKey";
            /// <summary>
            /// Same pattern as the key: the folder with its trailing slash plus the resource name
            /// gives "SaveGames/demo" when concatenated.
            /// </summary>
            public const string saveGamesResFolder = "SaveGames/";
            public const string saveGameDemoResource = "demo";

            /// <summary>
            /// Path.Combine inserts the platform's directory separator, so on every access the
            /// result is the persistent data folder followed by savegame.dat.
            /// </summary>
            public static string saveGameFullPath => Path.Combine(Application.persistentDataPath, saveGameFileName);
            public static string saveGameFriendFullPath => Path.Combine(Application.persistentDataPath, saveGameFriendFileName);
            /// <summary>The local save written by the save workers.</summary>
            public static string SaveFullPath => Path.Combine(Application.persistentDataPath, saveFileName);
        }

        /// <summary>Files of the network layer.</summary>
        public static class Network
        {
            /// <summary>
            /// The network data file sits beside the save files in the persistent data folder.
            /// </summary>
            public const string networkDataFileName = "network.dat";

            /// <summary>
            /// Computed on each access, like the save paths, so it follows
            /// Application.persistentDataPath at the time of the call.
            /// </summary>
            public static string networkDataFullPath => Path.Combine(Application.persistentDataPath, networkDataFileName);
        }
    }
}
