/*
 * Base for the per-type wheel item builders. It supplies a shared random source, a level-scaled
 * reward amount with optional random spread, and a uniform random pick from a list. CanCreate
 * defaults to true.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public abstract class WheelItemCreator
    {
        private readonly Random random = new Random();
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        public abstract WheelItem Create(WheelItemConfig config);
        public virtual bool CanCreate { get; } = true;
        
        protected int CalculateAmount(WheelItemConfig config)
        {
            // For example, a Value of 100, player level 10 and a LevelCoefficient of 2.5 give 100
            // + 25 = 125.
            var amount = config.Value + (int) Math.Round(PlayerProfile.level * config.LevelCoefficient);
            if (config.Dispersion != 0)
            {
                // This is a half-width. A Dispersion of 20 on 125 gives floor(12.5) = 12, so the
                // spread totals Dispersion percent of the amount.
                var dispersion = (int) Math.Floor(amount * config.Dispersion / 200f);
                // The upper bound of Random.Next is exclusive, so 125 ± 12 yields a value from 113
                // to 136.
                amount = random.Next(amount - dispersion, amount + dispersion);
            }
            
            return amount;
        }
        
        protected T RandomFrom<T>(List<T> elements)
        {
            // The list must be non-empty, because on an empty list Next(0, 0) returns 0 and the
            // indexer throws.
            return elements[random.Next(0, elements.Count)];
        }
    }
}
