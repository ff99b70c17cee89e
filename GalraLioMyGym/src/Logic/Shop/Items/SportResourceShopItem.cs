using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using ShopItemType = GalraLio.MyGym.View.UI.Windows.ShopItemType;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>
    /// One unit of a sport resource sold in the shop. After a purchase the item cools down
    /// (ShoppingProvider keeps the timer); the cooldown can be skipped.
    /// </summary>
    public class SportResourceShopItem : ShopItem, ISkippable
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }

        private ISkipSettings customSkipSettings;

        public StorableType StorableType { get; private set; }

        public override ShopItemType Type => ShopItemType.SportResources;

        public override string Category => "SportResources";

        /// <summary>How many units the storage holds now.</summary>
        public int Count => Storage.GetResourcesCount(StorableType);

        public Sprite Icon => StorableType.GetIcon();

        /// <summary>The running cooldown, or null.</summary>
        private TimerFloat Timer => ShoppingProvider.GetTimerForItem(this);

        /// <summary>
        /// The level lock wins over the cooldown.
        /// </summary>
        public override Lock GetLock()
        {
            if (Price.Level > PlayerProfile.level)
            {
                return new LevelLock(Price.Level);
            }

            if (Timer != null)
            {
                return new TimerLock(this);
            }

            return new NoLock();
        }

        #region ISkippable

        public string SkipContextTag => "SportResource";

        public SkipMode SkipMode => Timer == null ? SkipMode.Disabled : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings
        {
            get => customSkipSettings ?? ShoppingProvider.SportResourceItemSkipSettings;
            set => customSkipSettings = value;
        }

        public ItemPrice SkipCost => Timer != null ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft) : null;

        public DateTime EndTime
        {
            get
            {
                var timer = Timer;
                return timer != null ? DateTime.UtcNow + TimeSpan.FromSeconds(timer.SecondsToFinish) : DateTime.MinValue;
            }
        }

        public float TotalTime => Timer?.SecondsTotal ?? 0f;

        public float TimeLeft => Timer?.SecondsToFinish ?? 0f;

        /// <summary>
        /// A full skip ends the cooldown; a partial one moves it forward by SkipRatio of the time
        /// left. Settings passed here apply to this call only.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            var timer = Timer;
            if (timer == null)
                return SkipResult.Failed;

            var usedSettings = customSettings ?? SkipSettings;
            var originalTimeLeft = timer.SecondsToFinish;
            var skipResult = await SkipStrategy.TrySkipAsync(usedSettings, originalTimeLeft, SkipContextTag);

            switch (skipResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                case SkipResult.Skipped:
                    ShoppingProvider.RemoveTimerForItem(this);
                    break;
                case SkipResult.TimeReduced:
                    timer.FastForward(usedSettings.SkipRatio * originalTimeLeft);
                    break;
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return skipResult;
        }

        #endregion

        /// <summary>
        /// The config's id is a storable type, so the item id is the config's position in the
        /// sport resources table.
        /// </summary>
        public static SportResourceShopItem Prepare(SportResourceConfig config)
        {
            return new SportResourceShopItem
            {
                Id = Array.IndexOf(DataTables.instance.sportResources, config),
                StorableType = config.Id,
                Name = Loc.Get(config.Name ?? string.Empty),
                Price = new ItemPrice(config.PriceConfig)
            };
        }
    }
}
