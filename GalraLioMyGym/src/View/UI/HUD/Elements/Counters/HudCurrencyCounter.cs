/*
 * Text counter for one currency, driven by AccountValueChanged events; events for other currencies
 * are ignored. On initialization it sets the text directly; otherwise it tweens from the old
 * number to the new one. With showOnlyWhenDiscovered set, CanBeEnabled stays false until a
 * positive balance or spend is reported.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    public class HudCurrencyCounter : HudElement
    {
        [UsedImplicitly] [EditorAssigned] [SerializeField]
        protected CurrencyType currency;

        [UsedImplicitly] [SerializeField] [EditorAssigned]
        private bool showOnlyWhenDiscovered = false;
        
        private Text counter;

        private int value;

        private bool alreadyDiscovered;

        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }
        
        [Inject]
        public AccountValueChanged AccountValueChanged { get; set; }

        protected override bool CanBeEnabled => !showOnlyWhenDiscovered || alreadyDiscovered;

        public CurrencyType Currency => currency;

        protected override void Awake()
        {
            counter = GetComponentInChildren<Text>();
        }

        protected override void Start()
        {
            base.Start();

            AccountValueChanged?.AddListener(OnAccountChanged);
        }

        private void OnAccountChanged(AccountChangedArgs accountChanged)
        {
            var type = accountChanged.Type;
            var newValue = accountChanged.Value;
            
            if (type != currency)
            {
                return;
            }

            // This is recomputed on every matching event, so a later event with zero value and
            // zero spend sets it back to false.
            alreadyDiscovered = accountChanged.TotalSpent > 0 || accountChanged.Value > 0;

            if (!gameObject.activeSelf)
            {
                TryShow(CanBeEnabled);
            }
            
            if(accountChanged.IsInitialization)
            {
                counter.text = newValue.ToString();
                value = newValue;
            }
            else
            {
                // Rises of up to 3, and all drops, animate in 0.2 s; larger rises take 1.1 s. For
                // example, 10 to 12 is short and 10 to 50 is long.
                var animationTime = (newValue - value <= 3) ? 0.2f : 1.1f;

                // Cancelling first stops an earlier tween on this GameObject from writing the text
                // alongside the new one.
                LeanTween.cancel(gameObject);

                LeanTween.value(gameObject,
                        tweenedValue =>
                        {
                            value = (int) tweenedValue;
                            counter.text = value.ToString();
                        },
                        value,
                        newValue,
                        animationTime)
                    .setEase(LeanTweenType.easeOutQuint)
                    .setOnComplete(() => counter.text = newValue.ToString());

                // The tween already captured the old value as its start. Value and text jump to
                // newValue now, then the callback rewrites them with intermediate numbers on later
                // frames until completion restores newValue.
                value = newValue;
                counter.text = newValue.ToString();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AccountValueChanged?.RemoveListener(OnAccountChanged);
        }
    }
}
