/*
 * Builds a CSV-namespace parser and calls its generic parse methods once per listed type, each
 * with an empty string, discarding every result. The calls use four forms: a dictionary with a key
 * type, a plain object list, a dictionary with a composite key, and JSON into a single type. Calls
 * share no state beyond the one parser.
 */
using GalraLio.MyGym.Modules.Xmas;
using GalraLio.MyGym.Data.RemoteConfiguration;
using DataProcessing = GalraLio.MyGym.DataProcessing.CSV;
using Data = GalraLio.MyGym.Data;
using Logic = GalraLio.MyGym.Logic;

public class ClassWithGenericCalls
{
	public void ParserCalls()
	{
		// The parser is held as IConfigParser, so every call below goes through that interface's
		// generic methods; the concrete class comes from the DataProcessing alias.
		IConfigParser configParser = new DataProcessing.Parser();
		
		// Both calls name the same value type, because the Data alias stands for
		// GalraLio.MyGym.Data.
		configParser.ParseStringToDictionary<int, GalraLio.MyGym.Data.PersonName>("");
		configParser.ParseStringToDictionary<int, Data.PersonName>("");

		configParser.ParseStringToObjects<Data.BankItemData>("");

		// Keys need not be int: ResourceType here, and string and SportsmanType further down.
		configParser.ParseStringToDictionary<Data.PlayerProfile.ResourceType, Data.PlayerProfile.ResourceShopInfo>("");

		// The composite-key form pairs each value type with its own nested Key type, as with
		// EquipmentUpgradeInfo.Key below.
		configParser.ParseStringToDictionaryWithCompositeKey<Data.Room.RoomExpandInfo.Key, Data.Room.RoomExpandInfo>("");

		configParser.ParseStringToObjects<Data.PlayerLevelData>("");
		configParser.ParseStringToObjects<Data.PlayerProfile.StorageCapacity>("");
		configParser.ParseStringToObjects<Data.Costume>("");
		configParser.ParseStringToObjects<Data.DailyBonus.DailyBonusReward>("");
		configParser.ParseStringToObjects<Data.DailyBonus.DailyBonusDay>("");
		configParser.ParseStringToObjects<Data.StyleCapacity>("");

		configParser.ParseStringToDictionary<int, Data.Estate.EstateType>("");
		configParser.ParseStringToDictionaryWithCompositeKey<Data.Estate.Upgrades.EquipmentUpgradeInfo.Key, Data.Estate.Upgrades.EquipmentUpgradeInfo>("");
		configParser.ParseStringToDictionary<int, Data.Exercise>("");
		
		configParser.ParseStringToDictionary<int, Data.TrainerName>("");
		configParser.ParseStringToDictionary<string, Data.IAP.IAPEntryData>("");

		configParser.ParseStringToObjects<Data.Sport.SportExercise>("");
		configParser.ParseStringToDictionary<Data.Person.SportsmanType, Data.Person.SportsmanData>("");
		configParser.ParseStringToObjects<Data.Sport.SportsmenStorageCapacity>("");

		configParser.ParseStringToObjects<Data.PersonPhrase>("");
		configParser.ParseStringToObjects<Data.CapacityLevels>("");
		configParser.ParseStringToObjects<Data.Quests.SportQuest.LaneQuestsCount>("");

		configParser.ParseStringToObjects<Data.Sport.SportCostume>("");
		configParser.ParseStringToObjects<Data.Sport.ResourceInfo>("");

		configParser.ParseStringToObjects<Data.RankAchievement.RankAchievementTableData>("");
		configParser.ParseStringToObjects<Data.RankAchievement.RankAchievementTableDataSocial>("");
		
		configParser.ParseStringToDictionary<int, Data.RankAchievement.RankReward>("");

		configParser.ParseStringToObjects<Data.JuiceBar.JuiceRecipesTableData>("");
		configParser.ParseStringToObjects<Data.JuiceBar.FruitTreeDefinition>("");

		configParser.ParseStringToObjects<Data.Person.TrainerLevels>("");
		configParser.ParseStringToObjects<Data.Person.TrainerUnlock>("");

		configParser.ParseStringToObjects<Data.DailyBonus.DailyBonusDayData>("");

		// ParseJson takes only the target type; XmasTimelineConfig is unqualified, so it resolves
		// through the using directives at the top.
		configParser.ParseJson<Data.EquipDecorShopConfig>("");
		configParser.ParseJson<Data.InteriorShopConfig>("");
		configParser.ParseJson<XmasTimelineConfig>("");
		// These type arguments repeat earlier ones; each call is independent.
		configParser.ParseJson<Data.EquipDecorShopConfig>("");
		configParser.ParseJson<Data.EquipDecorShopConfig>("");
		configParser.ParseJson<Data.InteriorShopConfig>("");
		configParser.ParseJson<Data.Sport.SportResourceConfig>("");
		configParser.ParseJson<Data.Sport.SportEquipConfig>("");
		configParser.ParseJson<Logic.SpecialOffers.SpecialOfferInfo>("");
		configParser.ParseJson<Data.BalanceData>("");
        configParser.ParseJson<Logic.WheelOfFortune.WheelOfFortuneConfig>("");
        configParser.ParseJson<Data.Room.InteriorConfig>("");
	}
}
