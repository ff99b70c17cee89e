/*
 * Shows the platinum amount from the PlatinumUpdated signal on the AnimatedCounter, and lets the
 * element be shown only while that amount is positive. Each update writes the counter, stores the
 * amount and then asks the base element to show itself.
 */
using JetBrains.Annotations;
using strange.framework.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    public class PlatinumHudCounter : HudElement
    {
        [Inject]
        public PlatinumUpdated PlatinumUpdated { get; set; }

        private AnimatedCounter counter;

        private int amount;

        /// <summary>
        /// amount starts at 0, so this stays false until a positive update arrives. An update of 0
        /// makes it false again.
        /// </summary>
        protected override bool CanBeEnabled => amount > 0;

        protected override void Awake()
        {
            base.Awake();
            counter = GetComponent<AnimatedCounter>();
        }

        protected override void Start()
        {
            base.Start();
            PlatinumUpdated.AddListener(OnPlatinumUpdated);
        }

        private void OnPlatinumUpdated(int value)
        {
            counter.value = value;
            // amount is stored before TryShow so that the check above already sees the new value.
            // For example, an update of 3 makes the check true, and an update of 0 makes it false.
            amount = value;
            TryShow(true);
        }
    }
}
