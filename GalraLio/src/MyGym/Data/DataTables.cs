/*
 * Loads the game's balance tables once, into a lazily created singleton, and then cross-links the
 * records so that callers can follow references directly instead of looking up ids. The
 * constructor parses CSV resources through one shared Parser and the balance asset as JSON. It
 * then runs the link passes, which fill fields on records that were already parsed: daily bonus
 * days get boxes and rewards, exercises get their equipment, estate types get exercises and shop
 * prices, and sport exercises get name keys. The passes run after all parsing, because they read
 * several tables at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.JuiceBar;

namespace GalraLio.MyGym.Data
{
    public partial class DataTables
    {
        /// <summary>
        /// Backing field for the singleton, set on the first read of instance and never replaced
        /// afterwards.
        /// </summary>
        private static DataTables _instance;

        /// <summary>
        /// One parser shared by the class; it is the only way the constructor turns resource paths
        /// into rows, objects or dictionaries.
        /// </summary>
        private static readonly Parser Parser = new Parser();

        /// <summary>
        /// Raw daily bonus rows, kept only until LinkDailyBonusTables turns them into the typed
        /// dailyBonusDays array.
        /// </summary>
        private DataRow[] _dailyBonusDays;

        /// <summary>
        /// The first read runs the whole constructor, so all parsing and linking cost falls on that
        /// call, and every later read returns the same object.
        /// </summary>
        public static DataTables instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DataTables();
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// Raw rows; BindShopDataToEstates scans them by "id" to price equipment estate types.
        /// </summary>
        public DataRow[] equipmentShop { get; private set; }
        /// <summary>
        /// Parsed from the same wall and floor resource as wallFloorShopItems, but as an ordered
        /// array of a different row type.
        /// </summary>
        public InteriorShopTableData[] shopInterior { get; private set; }
        public DataRow[] decorShop { get; private set; }
        public DataRow[] bankShop { get; private set; }
        public Dictionary<PlayerProfile.ResourceType, PlayerProfile.ResourceShopInfo> resourceShop { get; private set; }
        public Dictionary<RoomExpandInfo.Key, RoomExpandInfo> expand { get; private set; }
        public PlayerLevelData[] playerLevels { get; private set; }
        public PlayerProfile.StorageCapacity[] storageCapacity { get; private set; }
        public Costume[] costumes { get; private set; }
        public DailyBonusReward[] dailyBonusRewards { get; private set; }
        /// <summary>
        /// Filled by LinkDailyBonusTables and keyed by box id; a box used on several days is one
        /// shared instance.
        /// </summary>
        public Dictionary<int, DailyBonusBox> dailyBonusBoxes { get; private set; }
        /// <summary>
        /// Built from _dailyBonusDays in row order, one entry per raw row.
        /// </summary>
        public DailyBonusDay[] dailyBonusDays { get; private set; }
        public StyleCapacity[] styleCapacity { get; private set; }
        public Dictionary<int, WallFloorShopItem> wallFloorShopItems { get; private set; }
        public Dictionary<int, EstateType> estateTypes { get; private set; }
        public Dictionary<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo> equipmentUpgrades { get; private set; }
        public Dictionary<int, Exercise> exercises { get; private set; }

        /// <summary>
        /// The four name dictionaries are filtered views of the full first-name and last-name
        /// tables; they stay null if parsing a table returns null.
        /// </summary>
        public Dictionary<int, PersonName> personFirstNamesMale { get; private set; }
        public Dictionary<int, PersonName> personFirstNamesFemale { get; private set; }
        public Dictionary<int, TrainerName> trainerNames { get; private set; }
        public Dictionary<int, PersonName> personLastNamesMale { get; private set; }
        public Dictionary<int, PersonName> personLastNamesFemale { get; private set; }

        /// <summary>
        /// Stays null when no IAP resource path is configured.
        /// </summary>
        public Dictionary<string, IAPEntryData> iapEntries { get; private set; }

        public SportExercise[] sportExercises { get; private set; }

        public Dictionary<SportsmanType, SportsmanData> sportsmen { get; private set; }
        public SportsmenStorageCapacity[] sportsmenStorageCapacity { get; private set; }
        public PersonPhrase[] personsPhrases { get; private set; }
        public CapacityLevels[] capacityLevels { get; private set; }
        public BalanceData balanceData { get; private set; }

        public LaneQuestsCount[] laneQuestsCounts { get; private set; }
        public SportCostume[] sportCostumes { get; private set; }
        public ResourceInfo[] resourcesInfo { get; private set; }
        public PromoPurchases[] promoPurchases { get; private set; }

        public RankAchievementTableData[] rankAchievements { get; private set; }
        public RankAchievementTableDataSocial[] rankAchievementsSocial { get; private set; }
        public Dictionary<int, RankReward> rankReward { get; private set; }

        public JuiceRecipesTableData[] juiceRecipes { get; private set; }
        public FruitTreeDefinition[] fruitTrees { get; private set; }

        public TrainerLevels[] trainerLevels { get; private set; }
        public TrainerUnlock[] trainerUnlocks { get; private set; }


        /// <summary>
        /// Level experience thresholds taken from playerLevels, in the same index order.
        /// </summary>
        public int[] experienceLevels { get; private set; }

        // Private constructor to avoid accidental instantiation
        private DataTables()
        {
            {
                // Each table below is parsed eagerly in this constructor; the link passes at the
                // end depend on these arrays and dictionaries already being set.
                this.equipmentShop = Parser.ParseResource(FileSystem.ResourcePaths.BalanceTables.equipmentShop).ToArray();
                // Raw rows, which the price binding uses; the shop items come from the shopEquip and
                // shopDecor configs.
                this.decorShop = Parser.ParseResource(FileSystem.ResourcePaths.BalanceTables.decorShop).ToArray();
                this.bankShop = Parser.ParseResource(FileSystem.ResourcePaths.BalanceTables.bankShop).ToArray();
                this.resourceShop = Parser.ParseResourceToDictionary<PlayerProfile.ResourceType, PlayerProfile.ResourceShopInfo>
                (FileSystem.ResourcePaths.BalanceTables.resourceShop);

                this.rankAchievements = Parser.ParseResourceToObjects<RankAchievementTableData>(FileSystem.ResourcePaths.BalanceTables.rankAchievements).ToArray();
                // Reads the same rank achievements resource as the previous line, mapped onto the
                // social row type.
                this.rankAchievementsSocial = Parser.ParseResourceToObjects<RankAchievementTableDataSocial>(FileSystem.ResourcePaths.BalanceTables.rankAchievements).ToArray();
                this.rankReward = Parser.ParseResourceToDictionary<int, RankReward>
                (FileSystem.ResourcePaths.BalanceTables.rankReward);

                this.juiceRecipes = Parser.ParseResourceToObjects<JuiceRecipesTableData>(FileSystem.ResourcePaths.BalanceTables.juiceRecipes).ToArray();
                this.fruitTrees = Parser.ParseResourceToObjects<FruitTreeDefinition>(FileSystem.ResourcePaths.BalanceTables.fruitTrees).ToArray();



                this.playerLevels = Parser.ParseResourceToObjects<PlayerLevelData>(FileSystem.ResourcePaths.BalanceTables.playerLevels).ToArray();
                this.dailyBonusRewards = Parser.ParseResourceToObjects<DailyBonusReward>(FileSystem.ResourcePaths.BalanceTables.dailyBonusRewards).ToArray();
                this.storageCapacity = Parser.ParseResourceToObjects<PlayerProfile.StorageCapacity>(FileSystem.ResourcePaths.BalanceTables.storageCapacity).ToArray();
                this._dailyBonusDays = Parser.ParseResource(FileSystem.ResourcePaths.BalanceTables.dailyBonusDays).ToArray();
                this.wallFloorShopItems = Parser.ParseResourceToDictionary<int, WallFloorShopItem>
                (FileSystem.ResourcePaths.BalanceTables.wallFloorShop);
                // Same resource as wallFloorShopItems, which gives a keyed view and an ordered
                // view of one table.
                this.shopInterior = Parser.ParseResourceToObjects<InteriorShopTableData>(FileSystem.ResourcePaths.BalanceTables.wallFloorShop).ToArray();
                // The key type is built from more than one column, so rows are unique by that
                // combination, not by a single id.
                this.expand = Parser.ParseResourceToDictionaryWithCompositeKey<RoomExpandInfo.Key, RoomExpandInfo>(FileSystem.ResourcePaths.BalanceTables.expand);
                this.laneQuestsCounts = Parser.ParseResourceToObjects<LaneQuestsCount>(FileSystem.ResourcePaths.BalanceTables.laneQuestsCount).ToArray();

                this.estateTypes = Parser.ParseResourceToDictionary<int, EstateType>
                (FileSystem.ResourcePaths.BalanceTables.estateTypes);
                this.equipmentUpgrades = Parser.ParseResourceToDictionaryWithCompositeKey<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo>
                (FileSystem.ResourcePaths.BalanceTables.equipmentUpgrades);

                this.costumes = Parser.ParseResourceToObjects<Costume>(FileSystem.ResourcePaths.BalanceTables.costumes).ToArray();
                this.styleCapacity = Parser.ParseResourceToObjects<StyleCapacity>(FileSystem.ResourcePaths.BalanceTables.clubStyle).ToArray();
                this.capacityLevels = Parser.ParseResourceToObjects<CapacityLevels>(FileSystem.ResourcePaths.BalanceTables.capacityLevels).ToArray();
                this.sportCostumes = Parser.ParseResourceToObjects<SportCostume>(FileSystem.ResourcePaths.BalanceTables.sportCostumes).ToArray();
                this.resourcesInfo = Parser.ParseResourceToObjects<ResourceInfo>(FileSystem.ResourcePaths.BalanceTables.resourcesInfo).ToArray();

                this.exercises = Parser.ParseResourceToDictionary<int, Exercise>
                (FileSystem.ResourcePaths.BalanceTables.exercises);


                this.sportExercises = Parser.ParseResourceToObjects<SportExercise>(FileSystem.ResourcePaths.BalanceTables.sportExercises).ToArray();

                this.sportsmen = Parser.ParseResourceToDictionary<SportsmanType, SportsmanData>
                (FileSystem.ResourcePaths.BalanceTables.sportsmen);
                this.sportsmenStorageCapacity = Parser.ParseResourceToObjects<SportsmenStorageCapacity>(FileSystem.ResourcePaths.BalanceTables.sportsmenStorageCapacity).ToArray();
                this.personsPhrases = Parser.ParseResourceToObjects<PersonPhrase>(FileSystem.ResourcePaths.BalanceTables.personsPhrases).ToArray();
                this.promoPurchases = Parser.ParseResourceToObjects<PromoPurchases>(FileSystem.ResourcePaths.BalanceTables.promoPurchases).ToArray();

                this.trainerLevels = Parser.ParseResourceToObjects<TrainerLevels>(FileSystem.ResourcePaths.BalanceTables.trainerLevels).ToArray();
                this.trainerUnlocks = Parser.ParseResourceToObjects<TrainerUnlock>(FileSystem.ResourcePaths.BalanceTables.trainersUnlocks).ToArray();
                this.trainerNames = Parser.ParseResourceToDictionary<int, TrainerName>
                (FileSystem.ResourcePaths.BalanceTables.trainerNames);

                // The IAP table is optional; without a path, iapEntries stays null and callers
                // must handle that.
                if (FileSystem.ResourcePaths.BalanceTables.iap != null)
                {
                    this.iapEntries = Parser.ParseResourceToDictionary<string, IAPEntryData>
                    (FileSystem.ResourcePaths.BalanceTables.iap);
                }

                // Balance settings come from a JSON text asset loaded through Unity Resources, not
                // from the CSV parser.
                this.balanceData = JsonConvert.DeserializeObject<BalanceData>(Resources.Load<TextAsset>(FileSystem.ResourcePaths.BalanceTables.balance).text);

                // Runs once per recipe after the recipe table is parsed, so later readers see the
                // result of UpdateIngredients.
                foreach (var juiceRecipe in juiceRecipes)
                {
                    juiceRecipe.UpdateIngredients();
                }
            }

            {
                // Name tables are handled apart, because a null parse result is logged here
                // instead of being dereferenced.
                var personFirstNamesDict = Parser.ParseResourceToDictionary<int, PersonName>
                (FileSystem.ResourcePaths.BalanceTables.personFirstNames);
                if (personFirstNamesDict != null)
                {
                    // A name flagged both male and female lands in both dictionaries under the
                    // same key; a name with neither flag lands in none.
                    personFirstNamesMale = personFirstNamesDict.Where(name => name.Value.male == true).ToDictionary(pair => pair.Key, pair => pair.Value);
                    personFirstNamesFemale = personFirstNamesDict.Where(name => name.Value.female == true).ToDictionary(pair => pair.Key, pair => pair.Value);
                }
                else
                {
                    Debug.LogErrorFormat("Failed to parse person's first names  data file \"{0}\".", FileSystem.ResourcePaths.BalanceTables.personFirstNames);
                }

                var personLastNamesDict = Parser.ParseResourceToDictionary<int, PersonName>
                (FileSystem.ResourcePaths.BalanceTables.personLastNames);
                if (personLastNamesDict != null)
                {
                    personLastNamesMale = personLastNamesDict.Where(name => name.Value.male == true).ToDictionary(pair => pair.Key, pair => pair.Value);
                    personLastNamesFemale = personLastNamesDict.Where(name => name.Value.female == true).ToDictionary(pair => pair.Key, pair => pair.Value);
                }
                else
                {
                    Debug.LogErrorFormat("Failed to parse person's first names  data file \"{0}\".", FileSystem.ResourcePaths.BalanceTables.personLastNames);
                }
            }

            // These passes only fill cross-references. LinkDailyBonusTables needs _dailyBonusDays
            // and dailyBonusRewards, and the estate and sport passes need estateTypes, exercises,
            // the shop rows and sportsmen, all of which are parsed above.
            LinkDailyBonusTables();
            BindEstateTypesToExercises();
            BindExercisesToEstateTypes();
            BindShopDataToEstates();
            BindSportExerciseNames();

            // One experience threshold per player-level row, in table order.
            this.experienceLevels = playerLevels.Select(x => x.exp).ToArray();
        }
        
        
        /// <summary>
        /// Points each exercise back at the Equipment or ActiveDecor estate type that lists it.
        /// Other subtypes are skipped, and an exercise listed by several such estates keeps the
        /// last one the loop visits.
        /// </summary>
        private void BindEstateTypesToExercises()
        {
            foreach (KeyValuePair<int, EstateType> estateType in estateTypes)
            {
                if (estateType.Value.itemType == EstateType.Subtype.Equipment || estateType.Value.itemType == EstateType.Subtype.ActiveDecor)
                {
                    var equipment = estateType.Value;
                    
                    foreach (int exercisesId in estateType.Value.exercisesIds)
                    {
                        // Negative ids are empty slots in exercisesIds and are skipped silently;
                        // only non-negative ids that are not found are logged.
                        if (exercisesId >= 0)
                        {
                            Exercise ex;
                            if (exercises.TryGetValue(exercisesId, out ex))
                            {
                                ex.equipment = equipment;

                                // Player will open equipment after researching final exercise - tier 3
                                if (ex.tier == 3)
                                {
                                    // The estate's stats come from its tier 3 exercise; if it
                                    // lists more than one, the last one in exercisesIds wins.
                                    equipment.stats = ex.stats;
                                }
                            }
                            else
                            {
                                Debug.LogErrorFormat("Invalid exercise ID {0} int Equipment {1} ({2})", exercisesId, estateType.Key, estateType.Value.locNameId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives every estate type, whatever its subtype, an exercise array parallel to
        /// exercisesIds, so index i of one matches index i of the other.
        /// </summary>
        private void BindExercisesToEstateTypes()
        {
            foreach (KeyValuePair<int, EstateType> estateType in estateTypes)
            {
                Exercise[] ex = new Exercise[estateType.Value.exercisesIds.Length];

                for (int i = 0; i < estateType.Value.exercisesIds.Length; i++)
                {
                    int exIdx = estateType.Value.exercisesIds[i];
                    if (exIdx >= 0)
                    {
                        // TryGetValue writes null on a miss, and negative ids are never looked up,
                        // so for ids [4, -1, 9] with 9 unknown the result is [exercise 4, null,
                        // null].
                        exercises.TryGetValue(estateType.Value.exercisesIds[i], out ex[i]);
                    }
                }

                estateType.Value.exercises = ex;
            }
        }

        /// <summary>
        /// Prices come from the raw shop rows. Equipment reads equipmentShop and Decor reads
        /// decorShop, and other subtypes keep their existing price. Each estate scans every row of
        /// its shop table.
        /// </summary>
        private void BindShopDataToEstates()
        {
            foreach (KeyValuePair<int, EstateType> estateType in estateTypes)
            {
                if (estateType.Value.itemType == EstateType.Subtype.Equipment)
                {
                    foreach (DataRow dr in equipmentShop)
                    {
                        // Rows are matched against the estate's own id field, not its dictionary
                        // key.
                        var id = dr.GetInt("id");

                        if (id == estateType.Value.id)
                        { 
                            // Any price_type other than exactly "Coins" is treated as bucks. If
                            // the shop has several rows with the same id, the last one wins.
                            // Estates with no shop row keep whatever price they already had.
                            estateType.Value.price = new Cost((dr.GetString("price_type") == "Coins") ? Cost.CostType.CoinsOnly : Cost.CostType.BucksOnly, dr.GetInt("price"), estateTypes[id].levelRequirement).ToItemPrice();
                        }
                    }
                }
                else if (estateType.Value.itemType == EstateType.Subtype.Decor)
                {
                    // Decor follows the same rules as equipment: "Coins" means coins, anything
                    // else means bucks, and the last matching row wins.
                    foreach (DataRow dr in decorShop)
                    {
                        var id = dr.GetInt("id");

                        if (id == estateType.Value.id)
                        {
                            estateType.Value.price = new Cost((dr.GetString("price_type") == "Coins") ? Cost.CostType.CoinsOnly : Cost.CostType.BucksOnly, dr.GetInt("price"), estateTypes[id].levelRequirement).ToItemPrice();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Turns raw day rows into DailyBonusDay objects whose boxes are shared DailyBonusBox
        /// instances with their rewards attached.
        /// </summary>
        private void LinkDailyBonusTables()
        {
            dailyBonusBoxes = new Dictionary<int, DailyBonusBox>();
            dailyBonusDays = new DailyBonusDay[_dailyBonusDays.Length];
            // Every column of the first row except two ("day" and "level") counts as a box column;
            // 12 columns give 10 keys, box1 to box10. This needs at least one row, and every row
            // is read with the first row's column count.
            int boxMaxIdx = _dailyBonusDays[0].Keys.Count - 2;
            for (int i = 0; i < dailyBonusDays.Length; ++i)
            {
                var day = dailyBonusDays[i] = new DailyBonusDay();
                for (int j = 0; j < boxMaxIdx; ++j)
                {
                    string key = "box" + (j + 1);
                    var row = _dailyBonusDays[i];
                    // These are set on each inner pass with the same row values, so the day ends
                    // up with its row's day and level.
                    day.dayIdx = row.GetInt("day");
                    day.level = row.GetInt("level");
                    int boxId = row.GetInt(key);

                    // A value of -1 marks an unused box slot and is logged.
                    if (boxId != -1)
                    {
                        // A box id seen earlier, on this day or another one, reuses the existing
                        // box, so every day sees the same object and its rewards.
                        if (!dailyBonusBoxes.ContainsKey(boxId))
                        {
                            dailyBonusBoxes.Add(boxId, new DailyBonusBox());
                        }

                        var box = dailyBonusBoxes[boxId];
                        // Called on each reference; BindRewardsToBox skips boxes that already have
                        // rewards, so a shared box is filled only once.
                        BindRewardsToBox(box, boxId);

                        // The box10 column holds the mandatory box. Other columns are added to
                        // boxes in column order, and with fewer than ten box columns a day gets no
                        // mandatory box.
                        if (key == "box10")
                        {
                            day.mandatoryBox = box;
                        }
                        else
                        {
                            day.boxes.Add(box);
                        }
                    }
                    else
                    {
                        Debug.LogError("LinkDailyBonusTables no box id for " + key);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the box every reward whose boxId matches, in dailyBonusRewards order.
        /// </summary>
        private void BindRewardsToBox(DailyBonusBox box, int id)
        {
            if (box == null)
            {
                Debug.LogError("BindRewardsToBox : null box");
                return;
            }

            // A box that already has rewards is returned unchanged, so rewards are never added
            // twice. A box with no matching rewards stays empty and is scanned again each time it
            // is referenced.
            if (box.rewards.Count > 0)
            {
                return;
            }

            foreach (var reward in dailyBonusRewards)
            {
                if (reward.boxId == id)
                {
                    box.rewards.Add(reward);
                }
            }
        }

        /// <summary>
        /// Copies the localisation key of the sportsman type that each sport exercise trains
        /// toward; types missing from sportsmen get an empty string, so the field is never left
        /// null.
        /// </summary>
        private void BindSportExerciseNames()
        {
            foreach (var exercise in sportExercises)
            {
                if (sportsmen.ContainsKey(exercise.trainTo))
                {
                    exercise.sportLocNameId = sportsmen[exercise.trainTo].locNameId;
                }
                else
                {
                    exercise.sportLocNameId = string.Empty;
                }
            }
        }
    }
}
