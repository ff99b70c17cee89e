/*
 * Creates lootboxes ready for use: each box gets its dependencies injected so Claim can dispatch
 * its signal, and then has its rewards generated. MaxPrize is set before Prepare because reward
 * generation reads it through RndRange.
 */
using System;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class LootboxGenerator : ILootboxGenerator
    {
        [global::Inject]
        public IInjectionBinder Binder { get; set; }

        public T Create<T>(bool withMaxPrize) where T : Lootbox, new()
        {
            var lootbox = new T();
            // Injection must come before Claim is used, since LootboxOpened is an injected
            // property.
            Binder.injector.Inject(lootbox, false);
            lootbox.MaxPrize = withMaxPrize;
            lootbox.Prepare();
            return lootbox;
        }

        public CustomLootbox Prepare(CustomLootbox lootbox)
        {
            // MaxPrize is not set here, so a custom box keeps whatever value it already had.
            // Prepare replaces its reward list with a copy of the rewards given to its
            // constructor.
            Binder.injector.Inject(lootbox, false);
            lootbox.Prepare();
            return lootbox;
        }
    }
}
