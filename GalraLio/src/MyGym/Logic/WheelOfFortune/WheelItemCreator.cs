/*
 * Base class for the per-kind wheel item creators. It supplies the amount formula and random
 * picking, and uses its own Random instance.
 */
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public abstract class WheelItemCreator
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        private readonly Random random = new Random();

        /// <summary>
        /// When false, WheelItemsFactory skips Create and returns its default item.
        /// </summary>
        public virtual bool CanCreate => true;

        public abstract WheelItem Create(WheelItemConfig config);

        protected int CalculateAmount(WheelItemConfig config)
        {
            // Example: Value 100, level 5, coefficient 2.5 gives Math.Round(12.5) = 12 (rounds to
            // even), so 112. With Dispersion 10, delta = floor(1120/200) = 5, and Next(107, 117)
            // returns 107 to 116 because the upper bound is exclusive.
            var value = config.Value + (int) Math.Round(this.PlayerProfile.level * config.LevelCoefficient);

            if (config.Dispersion != 0)
            {
                var delta = (int) Math.Floor((value * config.Dispersion) / 200f);
                value = this.random.Next(value - delta, value + delta);
            }
            
            return value;
        }

        /// <summary>
        /// Throws on an empty list, since index 0 does not exist; CanCreate overrides guard against
        /// this.
        /// </summary>
        protected T RandomFrom<T>(List<T> elements)
        {
            return elements[this.random.Next(0, elements.Count)];
        }
    }
}
