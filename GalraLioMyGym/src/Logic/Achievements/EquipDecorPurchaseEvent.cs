/*
 * Declares a set of event types, one per gameplay action, each deriving from the generic
 * StaticEvent base. Every class nests a Delegate whose parameters match the extra type arguments
 * it passes to StaticEvent, so the handler signature and the payload types are stated together.
 * Most events carry no payload; the rest carry an estate type, a coin count, a shop item, a
 * storable type, or a storable type with a count.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Achievements
{
    public class EquipDecorPurchase : StaticEvent<EquipDecorPurchase.Delegate, EstateType>
    {
        public delegate void Delegate(EstateType estateType);
    }

    public class EarnCoins : StaticEvent<EarnCoins.Delegate, int>
    {
        public delegate void Delegate(int coins);
    }

    public class CompleteDailyActivity : StaticEvent<CompleteDailyActivity.Delegate>
    {
        public delegate void Delegate();
        
    }

    public class GetDailyBonus : StaticEvent<GetDailyBonus.Delegate>
    {
        public delegate void Delegate();
    }

    public class TrainVisitor : StaticEvent<TrainVisitor.Delegate>
    {
        public delegate void Delegate();
    }

    public class WatchAd : StaticEvent<WatchAd.Delegate>
    {
        public delegate void Delegate();
    }

    public class CompleteLaneQuest : StaticEvent<CompleteLaneQuest.Delegate>
    {
        public delegate void Delegate();
    }

    public class BuySportsman : StaticEvent<BuySportsman.Delegate>
    {
        public delegate void Delegate();
    }

    public class SellSportsman : StaticEvent<SellSportsman.Delegate>
    {
        public delegate void Delegate();
    }

    public class BuySportResource : StaticEvent<BuySportResource.Delegate, Logic.Shop.Items.SportResourceShopItem>
    {
        public delegate void Delegate(Logic.Shop.Items.SportResourceShopItem item);
    }

    public class MakeJuice : StaticEvent<MakeJuice.Delegate, Logic.Storables.StorableType>
    {
        public delegate void Delegate(Logic.Storables.StorableType juice);
    }
    /// <summary>
    /// The only event with two payload values: the storable type and an integer count, in the same
    /// order as the delegate's parameters.
    /// </summary>
    public class HarvestFruits : StaticEvent<HarvestFruits.Delegate, Logic.Storables.StorableType, int>
    {
        public delegate void Delegate(Logic.Storables.StorableType fruit, int count);
    }

    
    public class CompleteJuiceQuest : StaticEvent<CompleteJuiceQuest.Delegate>
    {
        public delegate void Delegate();
    }
}
