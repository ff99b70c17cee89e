/*
 * Turns currency and experience signals into on-screen effects. Start subscribes to the two
 * injected signals and fetches the UiFx component on the same object, and OnDestroy unsubscribes.
 * A currency gain shows a header and an effect, and the new total goes into the matching
 * AnimatedCounter only through the callback handed to AddFx. Initialization values and losses set
 * the counter at once. Experience changes always play effects and update no counter.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class UiFxListener : strange.extensions.mediation.impl.View
    {
        [Inject] public AccountValueChanged AccountValueChanged { get; set; }
        [Inject] public ExperienceChanged ExperienceChanged { get; set; }

        public AnimatedCounter counterCoins;
        public AnimatedCounter counterBucks;

        /// <summary>
        /// UiFx component on the same object, fetched in Start; the handlers call it without a null
        /// check.
        /// </summary>
        UiFx fx;
        
        protected override void Start()
        {
            base.Start();

            // The null checks let the view start even when injection supplied no signal.
            if (AccountValueChanged != null)
                AccountValueChanged.AddListener(OnAccountValueChanged);
            if (ExperienceChanged != null)
                ExperienceChanged.AddListener(OnExperienceChanged);

            fx = GetComponent<UiFx>();
        }

        protected override void OnDestroy()
        {
            if (AccountValueChanged != null)
                AccountValueChanged.RemoveListener(OnAccountValueChanged);
            if (ExperienceChanged != null)
                ExperienceChanged.RemoveListener(OnExperienceChanged);
        }

        // Initialization values are set without effects.
        void OnAccountValueChanged(AccountChangedArgs args)
        {
            OnCurrencyUpdated(args.Type, args.Value, args.Delta, args.IsInitialization);
        }

        void OnCurrencyUpdated(CurrencyType currencyType, int newValue, int delta, bool skipFx)
        {
            // Losses skip the effect. For example, spending 50 of 200 gives delta -50, and the
            // counter is set to 150 at once.
            if (skipFx || (delta < 0))
            {
                // Currency types other than Coins and FitBucks match no case and are ignored in
                // both branches.
                switch (currencyType)
                {
                    case CurrencyType.Coins:
                        counterCoins.value = newValue;
                        break;
                    case CurrencyType.FitBucks:
                        counterBucks.value = newValue;
                        break;
                }
            }
            else
            {
                switch (currencyType)
                {
                    case CurrencyType.Coins:
                        fx.ShowHeader(UiFxSprite.Coins, delta);
                        // The counter is not set here. The new value is captured in the callback
                        // passed to AddFx, so it changes only when UiFx calls it.
                        fx.AddFx(UiFxSprite.Coins, delta, () => { counterCoins.value = newValue; });
                        break;
                    case CurrencyType.FitBucks:
                        fx.ShowHeader(UiFxSprite.Bucks, delta);
                        fx.AddFx(UiFxSprite.Bucks, delta, () => { counterBucks.value = newValue; });
                        break;
                }
            }
        }

        void OnExperienceChanged(int newValue, int delta)
        {
            fx.ShowHeader(UiFxSprite.Exps, delta);
            // Experience has no counter bound to it, so no callback is passed.
            fx.AddFx(UiFxSprite.Exps, delta, null);
        }
    }
}
