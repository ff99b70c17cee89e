using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Data.RemoteConfiguration.PostProcessors;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// The tables and settings that come from the configs (local defaults, overridden by the
    /// remote values) rather than from the balance files: ConfigTypeFiller fills them, keyed by
    /// the property name, when the fetched configs are applied. Until then they keep the values
    /// set here.
    /// </summary>
    public partial class DataTables
    {
        [ConfigJsonProperty] public DailyQuestSettings DailyQuestSettings { get; private set; } = new DailyQuestSettings();
        [ConfigJsonProperty] public RewardedVideosPlacements RewardedVideosPlacements { get; private set; } = new RewardedVideosPlacements();
        [ConfigJsonProperty] public RewardedVideoGlobalsConfig RewardedVideoGlobalsConfig { get; private set; } = new RewardedVideoGlobalsConfig();
        [ConfigJsonProperty] public InterstitialAdsSettings InterstitialAdsSettings { get; private set; } = new InterstitialAdsSettings();
        [ConfigJsonProperty] public InterstitialAdsPlacements InterstitialAdsPlacements { get; private set; } = new InterstitialAdsPlacements();
        [ConfigJsonProperty] public BalanceData.AdvertisementBalance AdvertisementBalance { get; private set; } = new BalanceData.AdvertisementBalance();
        [ConfigJsonProperty] public TechnicalSettings TechnicalSettings { get; private set; } = new TechnicalSettings();

        [ConfigJsonProperty] public BankItemConfig[] BankConfig { get; private set; } = new BankItemConfig[0];
        [ConfigJsonProperty] public BankShopConfig BankShopConfig { get; private set; } = new BankShopConfig();

        /// <summary>
        /// Every key has a local default, so this one is always filled and its post-processor
        /// runs PostProcess once the configs of this object are applied.
        /// </summary>
        [ConfigJsonProperty(PostProcessor = typeof(TempPostProcessor))] public InteriorShopConfig[] FloorShop { get; private set; } = new InteriorShopConfig[0];
        [ConfigJsonProperty] public InteriorShopConfig[] WallShop { get; private set; } = new InteriorShopConfig[0];
        /// <summary>Every floor and wall item.</summary>
        public IEnumerable<InteriorShopConfig> Interiors => FloorShop.Concat(WallShop);

        [ConfigJsonProperty] public EquipDecorShopConfig[] shopEquip { get; private set; } = new EquipDecorShopConfig[0];
        [ConfigJsonProperty] public EquipDecorShopConfig[] shopDecor { get; private set; } = new EquipDecorShopConfig[0];

        [ConfigJsonProperty] public SportEquipConfig[] sportEquipment { get; private set; } = new SportEquipConfig[0];
        [ConfigJsonProperty] public SportResourceConfig[] sportResources { get; private set; } = new SportResourceConfig[0];

        [ConfigJsonProperty] public TrainerIdleReward trainerIdleReward { get; private set; } = new TrainerIdleReward();

        [ConfigJsonProperty] public SpecialOfferInfo[] specialOffers { get; private set; } = new SpecialOfferInfo[0];
        [ConfigJsonProperty] public FirebaseSpecialOfferStorage[] specialOffersStorage { get; private set; } = new FirebaseSpecialOfferStorage[0];

        [ConfigJsonProperty] public PublicNewsConfig[] PublicNews { get; private set; } = new PublicNewsConfig[0];

        [ConfigJsonProperty] public FeatureConfig[] Features { get; private set; } = new FeatureConfig[0];

        /// <summary>The privacy policy: its version on the first line, then the text.</summary>
        [ConfigProperty] public string PrivacyPolicy { get; private set; } = "0\n";
        [ConfigProperty] public string TermsOfUse { get; private set; } = string.Empty;

        /// <summary>
        /// Links the tables together again (exercises with estate types, shop prices, sport
        /// exercise names) after the configs replaced some of them, and turns the prices of the
        /// config items into currencies.
        /// </summary>
        public void PostProcess()
        {
            BindEstateTypesToExercises();
            BindExercisesToEstateTypes();
            BindShopDataToEstates();
            BindSportExerciseNames();
            PostDeserializeCurrencies();
        }

        /// <summary>
        /// As the add-on configs do with theirs: a price in a currency the factory does not know
        /// is logged and made coins. A bank offer without a price is left so.
        /// </summary>
        private void PostDeserializeCurrencies()
        {
            var currencyFactory = new CurrencyFactory();
            foreach (var config in Interiors.Concat<IHasPriceConfig>(BankConfig).Concat(sportEquipment).Concat(sportResources).Concat(shopEquip).Concat(shopDecor))
            {
                if (config.PriceConfig == null) continue;
                try
                {
                    config.PriceConfig.PostDeserialize(currencyFactory.Create);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    config.PriceConfig.PostDeserialize(currencyFactory.CreateCoins);
                }
            }
        }
    }

    /// <summary>Settings of the bank (in-app purchase) shop.</summary>
    public class BankShopConfig
    {
        /// <summary>Multiplier of the rewards of the player's first purchase.</summary>
        public float OneTimeOfferCoefficient = 1f;
    }
}
