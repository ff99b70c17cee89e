using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using Newtonsoft.Json;
using Xunit;

namespace MyGym.Tests.Data
{
    // In the game's collection: the tables are loaded once per process, with the storable kinds
    // of the factory that is set then, so the game's start sets it first, as in the app.
    [Collection("Game")]
    public class DataTests
    {
        static DataTests()
        {
            // As GlobalContext does before any table is read.
            Storable.StorablesFactory ??= new StorablesFactory();
        }

        [Fact]
        public void CsvParserMapsHeadersEnumsTimeSpansCommentsAndQuotedCommas()
        {
            const string csv =
                "id,locNameId,itemType,assemblyTime,keepIfWasStatic,exercises_ids\n" +
                "# a comment line, skipped\n" +
                "7,\"name, with comma\",activedecor,1d 2h,1,4;5\n" +
                "8,plain,EQUIPMENT,90,false,\n";

            var rows = new Parser().ParseStringToDictionary<int, EstateType>(csv);

            Assert.Equal(new[] { 7, 8 }, rows.Keys.OrderBy(k => k));
            var first = rows[7];
            Assert.Equal("name, with comma", first.locNameId);
            Assert.Equal(EstateType.Subtype.ActiveDecor, first.itemType);
            Assert.Equal(new TimeSpan(1, 2, 0, 0), first.assemblyTime);
            Assert.True(first.keepIfWasStatic);
            Assert.Equal(new[] { 4, 5 }, first.exercisesIds); // [CSVName] method
            Assert.Equal(EstateType.Subtype.Equipment, rows[8].itemType);
            Assert.Equal(TimeSpan.FromSeconds(90), rows[8].assemblyTime);
            Assert.Empty(rows[8].exercisesIds);
        }

        [Fact]
        public void CsvParserRejectsBadRowsAndMissingTables()
        {
            var parser = new Parser();
            // An enum value that names no member fails the whole table.
            Assert.ThrowsAny<ArgumentException>(() =>
                parser.ParseStringToDictionary<int, EstateType>("id,itemType\n1,Treadmill\n"));
            // No "id" column: the parser's own error.
            Assert.Throws<ParseException>(() =>
                parser.ParseStringToDictionary<int, EstateType>("locNameId\nx\n"));
            // A table that is not shipped.
            Assert.Throws<ParseException>(() =>
                parser.ParseResourceToDictionary<int, EstateType>("BalanceTables/noSuchTable"));
        }

        [Fact]
        public void ShippedTablesLoadAndEquipmentShopPricesTheirEstates()
        {
            var tables = DataTables.instance;

            Assert.NotEmpty(tables.equipmentShop);
            foreach (var row in tables.equipmentShop)
            {
                var estate = tables.estateTypes[row.GetInt("id")];
                if (estate.itemType != EstateType.Subtype.Equipment)
                    continue; // only equipment takes its price from this shop
                Assert.NotNull(estate.price);
                var currency = Assert.Single(estate.price.Currencies);
                Assert.Equal(row.GetInt("price"), currency.Amount);
                Assert.Equal(row.GetString("price_type") == "Coins" ? typeof(Coins) : typeof(FitBucks), currency.GetType());
                Assert.Equal(estate.levelRequirement, estate.price.Level);
            }

            // Every exercise an equipment names is linked back to it.
            var equipment = tables.estateTypes.Values.First(e => e.itemType == EstateType.Subtype.Equipment && e.exercisesIds.Length > 0);
            Assert.All(equipment.exercises, ex => Assert.Same(equipment, ex.equipment));
            Assert.Equal(tables.playerLevels.Length, tables.experienceLevels.Length);
        }

        [Fact]
        public void BalanceJsonReadsTimeSpansInTableForm()
        {
            var balance = JsonConvert.DeserializeObject<BalanceData>("{\"GameCore\":{\"reloadGamePauseTime\":\"1d 2h 5s\"}}");
            Assert.Equal(new TimeSpan(1, 2, 0, 5), balance.GameCore.reloadGamePauseTime);

            balance = JsonConvert.DeserializeObject<BalanceData>("{\"GameCore\":{\"reloadGamePauseTime\":75}}");
            Assert.Equal(TimeSpan.FromSeconds(75), balance.GameCore.reloadGamePauseTime);
        }

        [Fact]
        public void PriceConfigJsonBecomesItemPrice()
        {
            var config = JsonConvert.DeserializeObject<ItemPriceConfig>(
                "{\"currencies\":{\"FitBucks\":5},\"resources\":{\"Equip_01\":2},\"level\":3}");
            config.PostDeserialize(new CurrencyFactory().Create);

            var price = new ItemPrice(config);

            var bucks = Assert.IsType<FitBucks>(Assert.Single(price.Currencies));
            Assert.Equal(5, bucks.Amount);
            var resource = Assert.Single(price.Resources);
            Assert.IsType<Wrench>(resource.Type);
            Assert.Equal(2, resource.Amount);
            Assert.Equal(3, price.Level);
            Assert.False(price.IsFree);
        }

        [Fact]
        public void SpecialOfferJsonWithAContentsListKeepsOneContentPerInApp()
        {
            var offer = JsonConvert.DeserializeObject<SpecialOfferInfo>(
                "{\"id\":\"two\",\"inapps\":[\"a\",\"b\"],\"contents\":[{\"coins\":1},{\"coins\":2}]}");

            Assert.Equal(new[] { "a", "b" }, offer.InAppIds);
            Assert.Equal(new[] { 1, 2 }, offer.Contents.Select(c => c.Coins));

            // An offer with neither content field holds one empty content.
            offer = JsonConvert.DeserializeObject<SpecialOfferInfo>("{\"id\":\"none\",\"inapp\":\"a\"}");
            Assert.Equal(0, Assert.Single(offer.Contents).Coins);
        }
    }
}
