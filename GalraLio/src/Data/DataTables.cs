/*
 * Loads the game's balance tables once into a single lazily created object and then cross-links
 * them so that later readers get ready-joined data. The private constructor parses CSV resources
 * through ParserCSV into raw TableData, typed arrays or keyed dictionaries, and reads one JSON
 * balance file through Json.NET. It then runs the binding steps, which change the parsed
 * EstateType, Exercise, DailyBonusBox and SportExercise objects in place. Those steps read tables
 * filled earlier in the constructor, so they must stay after the parsing calls they depend on.
 * Outside the class every property is read-only, because the setters are private and only the
 * constructor and the binding methods write them.
 */
namespace Data
{
    using AdsNetwork;
    using Data.DailyBonus;
    using Data.Estate;
    using Data.Estate.Upgrades;
    using Data.IAP;
    using Data.JuiceBar;
    using Data.Person;
    using Data.Quests;
    using Data.RankAchievement;
    using Data.Room;
    using Data.Sport;
    using FileSystem;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Holds every parsed balance table. Reach it through instance; the constructor is private, so
    /// no second copy can be made.
    /// </summary>
    public class DataTables
    {
        public static DataTables instance
        {
            get
            {
                // The first read of instance runs the constructor, which parses every table, so
                // that first access carries the full load cost. Every later read returns the same
                // object.
                if (_instance == null)
                    _instance = new DataTables();
                return _instance;
            }
        }

        private static DataTables _instance;

        /// <summary>
        /// The order of steps matters. All tables are parsed first. The Bind and Link methods then
        /// read estateTypes, exercises, equipmentShop, decorShop, dailyBonusRewards,
        /// _dailyBonusDays, sportExercises and sportsmen. The null checks below only log an error,
        /// and construction carries on after them.
        /// </summary>
        private DataTables()
        {
            equipmentShop = ParserCSV.Parse(ResourcePaths.BalanceTables.equipmentShop);
            // The same file is parsed twice. The raw TableData keeps the rows that
            // BindShopDataToEstates matches by id, and the typed array serves other readers.
            shopEquip = ParserCSV.ParseToArray<EquipDecorShopTableData>(ResourcePaths.BalanceTables.equipmentShop);
            // Same pattern as the equipment shop: the raw table is used for pricing in
            // BindShopDataToEstates, and the typed array is used elsewhere.
            decorShop = ParserCSV.Parse(ResourcePaths.BalanceTables.decorShop);
            shopDecor = ParserCSV.ParseToArray<EquipDecorShopTableData>(ResourcePaths.BalanceTables.decorShop);
            bankShop = ParserCSV.Parse(ResourcePaths.BalanceTables.bankShop);
            // Rows are keyed by their "id" column, read as a resource type, so each resource type
            // has one shop entry.
            resourceShop = ParserCSV.ParseToDictionary<PlayerProfile.ResourceType, PlayerProfile.ResourceShopInfo>(ResourcePaths.BalanceTables.resourceShop, "id");

            rankAchievements = ParserCSV.ParseToArray<RankAchievementTableData>(ResourcePaths.BalanceTables.rankAchievements);
            // The rank achievements file is parsed a second time into the social row type. Both
            // arrays come from the same rows.
            rankAchievementsSocial = ParserCSV.ParseToArray<RankAchievementTableDataSocial>(ResourcePaths.BalanceTables.rankAchievements);
            rankReward = ParserCSV.ParseToDictionary<int, RankAchievement.RankReward>(ResourcePaths.BalanceTables.rankReward, "id");
            juiceRecipes = ParserCSV.ParseToArray<JuiceRecipesTableData>(ResourcePaths.BalanceTables.juiceRecipes);
            // Each recipe runs UpdateIngredients once, right after parsing and before any other
            // code can read juiceRecipes.
            foreach(var item in juiceRecipes)
                item.UpdateIngredients();

            fruitTrees = ParserCSV.ParseToArray<FruitTreeDefinition>(ResourcePaths.BalanceTables.fruitTrees);

            playerLevels = ParserCSV.Parse(ResourcePaths.BalanceTables.playerLevels);

            dailyBonusRewards = ParserCSV.ParseToArray<Data.DailyBonus.DailyBonusReward>(ResourcePaths.BalanceTables.dailyBonusRewards);
            storageCapacity = ParserCSV.ParseToArray<Data.PlayerProfile.StorageCapacity>(ResourcePaths.BalanceTables.storageCapacity);

            // The raw day table is kept private. LinkDailyBonusTables turns it into the public
            // dailyBonusDays and dailyBonusBoxes.
            _dailyBonusDays = ParserCSV.Parse(ResourcePaths.BalanceTables.dailyBonusDays);
            // The wall and floor shop file feeds both this id-keyed dictionary and the
            // shopInterior array on the next line.
            wallFloorShopItems = ParserCSV.ParseToDictionary<int, WallFloorShopItem>(ResourcePaths.BalanceTables.wallFloorShop, "id");
            shopInterior = ParserCSV.ParseToArray<InteriorShopTableData>(ResourcePaths.BalanceTables.wallFloorShop);
            // Rows are keyed by a composite RoomExpandInfo.Key built from several columns rather
            // than by a single id column.
            expand = ParserCSV.ParseToDictionaryWithCompositeKey<RoomExpandInfo.Key, RoomExpandInfo>(ResourcePaths.BalanceTables.expand);

            // IAP entries are keyed by their string id and read from the Android table.
            iapEntries = ParserCSV.ParseToDictionary<string, IAPEntryData>(ResourcePaths.BalanceTables.iapAndroid, "id");
            laneQuestsCounts = ParserCSV.ParseToArray<SportQuest.LaneQuestsCount>(ResourcePaths.BalanceTables.laneQuestsCount);

            // A failed parse only logs an error here, but the binding methods below iterate
            // estateTypes.
            estateTypes = ParserCSV.ParseToDictionary<int, EstateType>(ResourcePaths.BalanceTables.estateTypes, "id");
            if(estateTypes == null)
            {
                Debug.LogErrorFormat(@"Failed to parse equipments data file ""{0}"".", ResourcePaths.BalanceTables.estateTypes);
            }

            // Upgrade rows are keyed by a composite EquipmentUpgradeInfo.Key, so one equipment can
            // have several upgrade entries.
            equipmentUpgrades = ParserCSV.ParseToDictionaryWithCompositeKey<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo>(ResourcePaths.BalanceTables.equipmentUpgrades);

            costumes = ParserCSV.ParseToArray<Costume>(ResourcePaths.BalanceTables.costumes);
            if(costumes == null)
            {
                Debug.LogErrorFormat(@"Failed to parse costumes data file ""{0}"".", ResourcePaths.BalanceTables.costumes);
            }

            styleCapacity = ParserCSV.ParseToArray<StyleCapacity>(ResourcePaths.BalanceTables.clubStyle);
            if(styleCapacity == null)
            {
                Debug.LogErrorFormat(@"Failed to parse data file ""{0}"".", ResourcePaths.BalanceTables.clubStyle);
            }
            capacityLevels = ParserCSV.ParseToArray<CapacityLevels>(ResourcePaths.BalanceTables.capacityLevels);
            if (capacityLevels == null)
            {
                Debug.LogErrorFormat(@"Failed to parse data file ""{0}"".", ResourcePaths.BalanceTables.capacityLevels);
            }

            sportCostumes = ParserCSV.ParseToArray<SportCostume>(ResourcePaths.BalanceTables.sportCostumes);
            if(sportCostumes == null)
            {
                Debug.LogErrorFormat(@"Failed to parse sport costumes data file ""{0}"".", ResourcePaths.BalanceTables.sportCostumes);
            }

            resourcesInfo = ParserCSV.ParseToArray<ResourceInfo>(ResourcePaths.BalanceTables.resourcesInfo);
            if(resourcesInfo == null)
            {
                Debug.LogErrorFormat(@"Failed to parse resources info data file ""{0}"".", ResourcePaths.BalanceTables.resourcesInfo);
            }

            // Exercises are keyed by id. BindEstateTypesToExercises and BindExercisesToEstateTypes
            // look these ids up.
            exercises = ParserCSV.ParseToDictionary<int, Exercise>(ResourcePaths.BalanceTables.exercises, "id");
            if(exercises == null)
            {
                Debug.LogErrorFormat(@"Failed to parse exercises (actions) data file ""{0}"".", ResourcePaths.BalanceTables.exercises);
            }

            // The combined name table splits into male and female dictionaries that keep the
            // original ids. A name flagged both male and female lands in both, and a name with
            // neither flag lands in neither. If parsing fails, both dictionaries stay null.
            Dictionary<int, PersonName> personFirstNames = ParserCSV.ParseToDictionary<int, PersonName>(ResourcePaths.BalanceTables.personFirstNames, "id");
            if(personFirstNames != null)
            {
                personFirstNamesMale = personFirstNames
                    .Where((KeyValuePair<int, PersonName> name) => name.Value.male == true)
                    .ToDictionary((KeyValuePair<int, PersonName> pair) => (pair.Key), (KeyValuePair<int, PersonName> pair) => (pair.Value));
                personFirstNamesFemale = personFirstNames
                    .Where((KeyValuePair<int, PersonName> name) => name.Value.female == true)
                    .ToDictionary((KeyValuePair<int, PersonName> pair) => (pair.Key), (KeyValuePair<int, PersonName> pair) => (pair.Value));
            }
            else
            {
                Debug.LogErrorFormat(@"Failed to parse person's first names  data file ""{0}"".", ResourcePaths.BalanceTables.personFirstNames);
            }

            // Last names split by the same rule as first names, into their own pair of
            // dictionaries.
            Dictionary<int, PersonName> personLastNames = ParserCSV.ParseToDictionary<int, PersonName>(ResourcePaths.BalanceTables.personLastNames, "id");
            if(personLastNames != null)
            {
                personLastNamesMale = personLastNames
                    .Where((KeyValuePair<int, PersonName> name) => name.Value.male == true)
                    .ToDictionary((KeyValuePair<int, PersonName> pair) => (pair.Key), (KeyValuePair<int, PersonName> pair) => (pair.Value));
                personLastNamesFemale = personLastNames
                    .Where((KeyValuePair<int, PersonName> name) => name.Value.female == true)
                    .ToDictionary((KeyValuePair<int, PersonName> pair) => (pair.Key), (KeyValuePair<int, PersonName> pair) => (pair.Value));
            }
            else
            {
                Debug.LogErrorFormat(@"Failed to parse person's first names  data file ""{0}"".", ResourcePaths.BalanceTables.personLastNames);
            }

            sportResources = ParserCSV.ParseToArray<SportResourceData>(ResourcePaths.BalanceTables.sportResourceData);
            sportEquipment = ParserCSV.ParseToArray<SportEquipData>(ResourcePaths.BalanceTables.sportEquipData);
            sportExercises = ParserCSV.ParseToArray<SportExercise>(ResourcePaths.BalanceTables.sportExercises);
            // Sportsmen are keyed by SportsmanType. BindSportExerciseNames looks each exercise's
            // target type up in this table.
            sportsmen = ParserCSV.ParseToDictionary<SportsmanType, SportsmanData>(ResourcePaths.BalanceTables.sportsmen, "id");
            sportsmenStorageCapacity = ParserCSV.ParseToArray<SportsmenStorageCapacity>(ResourcePaths.BalanceTables.sportsmenStorageCapacity);

            
            // This needs both dailyBonusRewards and _dailyBonusDays, which are parsed above.
            LinkDailyBonusTables();

            // This sets each exercise's equipment back-reference and copies stats from tier 3
            // exercises. The next call then fills each estate type's exercise array.
            BindEstateTypesToExercises();
            BindExercisesToEstateTypes();

            // Prices come from the raw equipmentShop and decorShop tables, matched by id against
            // estateTypes.
            BindShopDataToEstates();

            // This must run after sportExercises and sportsmen are parsed.
            BindSportExerciseNames();

            // The balance file is loaded as a TextAsset from Resources and deserialized with
            // Json.NET. The "as" cast yields null if the loaded object is not a TextAsset.
            TextAsset dataAsset = Resources.Load(ResourcePaths.BalanceTables.balance) as TextAsset;
            balanceData = JsonConvert.DeserializeObject<BalanceData>(dataAsset.text);

            // These tables are read after all binding steps, and none of the binding methods uses
            // them.
            personsPhrases = ParserCSV.ParseToArray<PersonPhrase>(ResourcePaths.BalanceTables.personsPhrases);
            
            promoPurchases = ParserCSV.ParseToArray<PromoPurchases>(ResourcePaths.BalanceTables.promoPurchases);

            trainerLevels = ParserCSV.ParseToArray<TrainerLevels>(ResourcePaths.BalanceTables.trainerLevels);
        }

        /// <summary>
        /// Table that contains all available for purchase equipment items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TableData equipmentShop
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Equipment items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EquipDecorShopTableData[] shopEquip
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Decor items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EquipDecorShopTableData[] shopDecor
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Interior items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public InteriorShopTableData[] shopInterior
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Table that contains all available for purchase decor items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TableData decorShop
        {
            get;
            private set;
        }

        /// <summary>
        /// Table that contains all available for purchase bank items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TableData bankShop
        {
            get;
            private set;
        }

        /// <summary>
        /// Table that contains all purchase resource options.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<PlayerProfile.ResourceType, PlayerProfile.ResourceShopInfo> resourceShop
        {
            get;
            private set;
        }

        /// <summary>
        /// Table that contains all expand room options.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<RoomExpandInfo.Key, RoomExpandInfo> expand
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains all player's levels.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TableData playerLevels
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains info about required currancy boxes in wich one can save currency. 
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public PlayerProfile.StorageCapacity[] storageCapacity
        {
            get;
            private set;
        }

        /// <summary>
        /// This stays null if the costumes file fails to parse; the constructor only logs that
        /// case.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Costume[] costumes
        {
            get;
            private set;
        }

        /// <summary>
        /// Flat list of rewards, each tagged with a boxId. BindRewardsToBox groups them into boxes
        /// by that id.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DailyBonusReward[] dailyBonusRewards
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled only by LinkDailyBonusTables and keyed by box id. One box object is shared by
        /// every day that names that id.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, DailyBonusBox> dailyBonusBoxes
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds one entry per row of the raw day table, in row order, built by
        /// LinkDailyBonusTables.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DailyBonusDay[] dailyBonusDays
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public StyleCapacity[] styleCapacity
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, WallFloorShopItem> wallFloorShopItems
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Equipment types.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, EstateType> estateTypes
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo> equipmentUpgrades
        {
            get;
            private set;
        }

        //@name: Collection of all possible human workouts (Actions in the original design).
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, Exercise> exercises
        {
            get;
            private set;
        }

        //@name: Contains male first names in collection for random name generation.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, PersonName> personFirstNamesMale
        {
            get;
            private set;
        }

        //@name: Contains female first names in collection for random name generation.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, PersonName> personFirstNamesFemale
        {
            get;
            private set;
        }

        //@name: Contains male last names in collection for random name generation.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, PersonName> personLastNamesMale
        {
            get;
            private set;
        }

        //@name: Contains female last names in collection for random name generation.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, PersonName> personLastNamesFemale
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, IAPEntryData> iapEntries
        {
            get;
            private set;
        }


        //@name: Contains all sport resources in the game (game currancies).
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportResourceData[] sportResources
        {
            get;
            private set;
        }

        //@name: Contains all sport equipment in the game (gyms, etc).
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportEquipData[] sportEquipment
        {
            get;
            private set;
        }

        //@name: Contains all sport actions in the game (exercises, etc).
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportExercise[] sportExercises
        {
            get;
            private set;
        }

        //@description: Contains all sportsmen personality types.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<SportsmanType, SportsmanData> sportsmen
        {
            get;
            private set;
        }

        //@description: Contains all sportsmen storage capacities. This describes how many sportsmen can be stored in a gym.
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportsmenStorageCapacity[] sportsmenStorageCapacity
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public PersonPhrase[] personsPhrases
        {
            get;
            private set;
        }

        /// <summary>
        /// This stays null if the capacity levels file fails to parse; the constructor only logs
        /// that case.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public CapacityLevels[] capacityLevels
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BalanceData balanceData
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportQuest.LaneQuestsCount[] laneQuestsCounts
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SportCostume[] sportCostumes
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceInfo[] resourcesInfo
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public PromoPurchases[] promoPurchases
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RankAchievementTableData[] rankAchievements
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RankAchievementTableDataSocial[] rankAchievementsSocial
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<int, RankAchievement.RankReward> rankReward
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public JuiceRecipesTableData[] juiceRecipes
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FruitTreeDefinition[] fruitTrees
        {
            get;
            private set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TrainerLevels[] trainerLevels
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw day rows with a "day" column, a "level" column and numbered box columns. Only
        /// LinkDailyBonusTables reads it.
        /// </summary>
        private TableData _dailyBonusDays;

        /// <summary>
        /// Bind equipments and corresponding exercises.
        /// </summary>
        private void BindEstateTypesToExercises()
        {
            // Only Equipment and ActiveDecor types link their exercises back to themselves. Decor
            // and other subtypes are skipped here but still get an exercise array in
            // BindExercisesToEstateTypes.
            foreach(var pair in estateTypes)
            {
                if(pair.Value.itemType == EstateType.Subtype.Equipment ||
                    pair.Value.itemType == EstateType.Subtype.ActiveDecor)
                {
                    EstateType estateType = pair.Value;
                    foreach(int exerciseId in pair.Value.exercisesIds)
                    {
                        // Negative ids mark unused exercise slots and are skipped without logging.
                        if(exerciseId >= 0)
                        {
                            Exercise exercise;
                            if(exercises.TryGetValue(exerciseId, out exercise))
                            {
                                // The exercise keeps a reference to the estate type that lists it.
                                // If two estate types list the same exercise id, the one iterated
                                // last wins.
                                exercise.equipment = estateType;
                                // The estate type takes the stats of its tier 3 exercise. If it
                                // lists several tier 3 exercises, the last one in exercisesIds
                                // wins, and with none its stats are left as they were.
                                if(exercise.tier == 3)
                                    estateType.stats = exercise.stats;
                            }
                            else
                            {
                                Debug.LogErrorFormat("Invalid exercise ID {0} int Equipment {1} ({2})", exerciseId, pair.Key, pair.Value.locNameId);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Bind exercises to estate types.
        /// </summary>
        private void BindExercisesToEstateTypes()
        {
            foreach(var pair in estateTypes)
            {
                // The array has the same length and order as exercisesIds, so index i matches id
                // i. Negative or unknown ids leave null at that position. For example, ids [4, -1,
                // 9] with no exercise 9 give [exercise 4, null, null]. This runs for every subtype
                // and logs nothing.
                Exercise[] exerciseSet = new Exercise[pair.Value.exercisesIds.Length];
                for(int i = 0; i < pair.Value.exercisesIds.Length; i++)
                {
                    int exId = pair.Value.exercisesIds[i];
                    if(exId >= 0)
                    {
                        // TryGetValue writes default, which is null, into the slot when the id is
                        // missing, so no separate else branch is needed.
                        exercises.TryGetValue(pair.Value.exercisesIds[i], out exerciseSet[i]);
                    }
                }
                // The new array replaces any exercise array the estate type already had.
                pair.Value.exercises = exerciseSet;
            }
        }


        /// <summary>
        /// Gives each Equipment and Decor estate type a Cost taken from its shop row. Other
        /// subtypes, including ActiveDecor, keep whatever price they already had.
        /// </summary>
        private void BindShopDataToEstates()
        {
            foreach(var estatePair in estateTypes)
            {
                if(estatePair.Value.itemType == EstateType.Subtype.Equipment)
                {
                    // This is a linear scan over every shop row for each estate type. If several
                    // rows share the id, each one overwrites the price and the last row wins.
                    foreach(TableDataRow row in equipmentShop.rows)
                    {
                        if(row.id == estatePair.Value.id)
                        {
                            // A price_type of exactly "Coins" means coins. Any other value,
                            // including a missing cell, means bucks. A missing price becomes -1.
                            // The level requirement comes from estateTypes[row.id], which is this
                            // same estate type because row.id equals its id.
                            estatePair.Value.price = new Cost(
                                row.GetString("price_type", "") == "Coins" ? Cost.CostType.Coins : Cost.CostType.Bucks, 
                                row.GetInt("price", -1),
                                estateTypes[row.id].levelRequirement);
                        }
                    }
                }
                
                else if(estatePair.Value.itemType == EstateType.Subtype.Decor)
                {
                    // Decor prices follow the same matching and defaults as equipment, using
                    // decorShop rows.
                    foreach(TableDataRow row in decorShop.rows)
                    {
                        if(row.id == estatePair.Value.id)
                        {
                            estatePair.Value.price = new Cost(
                                row.GetString("price_type", "") == "Coins" ? Cost.CostType.Coins : Cost.CostType.Bucks, 
                                row.GetInt("price", -1),
                                estateTypes[row.id].levelRequirement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the daily bonus tables.
        /// </summary>
        private void LinkDailyBonusTables()
        {
            // The dictionary is rebuilt from empty, and the day array is sized to the raw table's
            // row count.
            dailyBonusBoxes = new Dictionary<int, Data.DailyBonus.DailyBonusBox>();
            dailyBonusDays = new DailyBonusDay[_dailyBonusDays.rows.Length];

            // Every column except "day" and "level" is taken to be a box column. For example, 12
            // columns give 10 box columns, named box1 through box10.
            int boxesCount = _dailyBonusDays.keys.Length - 2;
            
            // Go through dailyBonusDays
            for(int day = 0; day < dailyBonusDays.Length; day++)
            {
                Data.DailyBonus.DailyBonusDay dailyBonusDay = dailyBonusDays[day] = new Data.DailyBonus.DailyBonusDay();

                // Go through boxId's
                for(int boxI = 0; boxI < boxesCount; boxI++)
                {
                    // Box columns are numbered from 1, so boxI 0 reads "box1".
                    string column = "box" + (boxI+1).ToString();

                    // Go through dailyBonusDays rows
                    TableDataRow dayRow = _dailyBonusDays.rows[day];
                    // dayIdx and level are reassigned with the same row values on every box pass.
                    // If boxesCount is zero, they keep their defaults.
                    dailyBonusDay.dayIdx = dayRow.GetInt("day", -1);
                    dailyBonusDay.level = dayRow.GetInt("level", -1);
                    // -1 is the default returned for a missing or unreadable cell and is treated
                    // as no box.
                    int boxId = dayRow.GetInt(column, -1);

                    if(boxId != -1)
                    {
                        // Boxes are created once per id and then shared, so two days naming box 5
                        // point to the same DailyBonusBox.
                        if(!dailyBonusBoxes.ContainsKey(boxId))
                        {
                            dailyBonusBoxes.Add(boxId, new DailyBonusBox());
                        }

                        DailyBonusBox bonusBox = dailyBonusBoxes[boxId];
                        // Because a box is shared across days, BindRewardsToBox returns early once
                        // the box already has rewards, so its rewards are added only once.
                        BindRewardsToBox(bonusBox, boxId);
                        // The "box10" column holds the day's mandatory box, and every other box
                        // column is added to the day's box list. With 10 box columns, box1 to box9
                        // go to boxes and box10 goes to mandatoryBox.
                        if (column == "box10")
                            dailyBonusDay.mandatoryBox = bonusBox;
                        else
                            dailyBonusDay.boxes.Add(bonusBox);

                    } else
                    {
                        Debug.LogError("LinkDailyBonusTables no box id for " + column);
                    }
                }
            }
        }

        /// <summary>
        /// Bind id'ed rewards in box
        /// </summary>
        private void BindRewardsToBox(DailyBonusBox box, int id)
        {
            // A null box is only logged, and no rewards are bound.
            if (box == null)
            {
                Debug.LogError("BindRewardsToBox : null box");
            } else
            {
                // A box that already has rewards is left alone. A box that matched no rewards
                // stays empty and is scanned again each time a day refers to it.
                if (box.rewards.Count > 0)
                    return;
                
                // This is a linear scan over every reward, so rewards are added to the box in
                // table order.
                foreach (DailyBonusReward reward in dailyBonusRewards)
                {
                    if (reward.boxId == id)
                    {
                        box.rewards.Add(reward);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the localisation name id of each exercise's target sportsman type onto that
        /// exercise. When the type is missing from sportsmen, the field is set to an empty string
        /// rather than left unset.
        /// </summary>
        private void BindSportExerciseNames()
        {
            foreach(var el in sportExercises)
            {
                if (sportsmen.ContainsKey(el.trainTo))
                {
                    el.sportLocNameId = sportsmen[el.trainTo].locNameId;
                } else
                {
                    el.sportLocNameId = "";
                }
            }
        }
    }
}
