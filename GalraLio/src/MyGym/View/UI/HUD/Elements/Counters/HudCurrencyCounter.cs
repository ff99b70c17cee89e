/*
 * Shows the balance of one currency, chosen per instance in the editor, on the AnimatedCounter of
 * the same GameObject. Several instances can listen to the same CurrencyUpdated signal, and each
 * one ignores the updates meant for other currencies. The listener is added in Start and removed
 * in OnDestroy, and the null-conditional calls let both steps run without an injected signal.
 */
using JetBrains.Annotations;
using strange.framework.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    public class HudCurrencyCounter : HudElement
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public CurrencyUpdated CurrencyUpdated { get; set; }

        [SerializeField, EditorAssigned] protected CurrencyType currency;

        private AnimatedCounter counter;

        public CurrencyType Currency => currency;

        protected override void Awake()
        {
            counter = GetComponent<AnimatedCounter>();
        }

        protected override void Start()
        {
            base.Start();
            CurrencyUpdated?.AddListener(OnCurrencyUpdated);
        }

        /// <summary>
        /// Only newValue is used; delta and skipFx are ignored here. For example, a (Coins, 150,
        /// +20, false) update changes the counter only on an instance whose currency field is set
        /// to Coins.
        /// </summary>
        private void OnCurrencyUpdated(CurrencyType currencyType, int newValue, int delta, bool skipFx)
        {
            if (currencyType != currency) return;
            counter.value = newValue;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CurrencyUpdated?.RemoveListener(OnCurrencyUpdated);
        }
    }
}
