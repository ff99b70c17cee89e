/*
 * Describes one daily bonus day and deals its boxes out in shuffled rounds, returning every box
 * once per round.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusDay
    {
        public int dayIdx = 1;
        public int level = 1;
        public DailyBonusBox mandatoryBox;
        public List<DailyBonusBox> boxes = new List<DailyBonusBox>();

        private int boxIdx;

        public DailyBonusBox randomBox
        {
            get { return GetRandomBox(); }
        }

        private DailyBonusBox GetRandomBox()
        {
            if (boxIdx == 0)
            {
                // Sorting by fresh Guids shuffles the list, and it runs only when boxIdx has
                // wrapped back to 0.
                boxes = boxes.OrderBy(a => Guid.NewGuid()).ToList();
            }
            // An empty boxes list throws here.
            var box = boxes[boxIdx];
            boxIdx++;
            boxIdx %= boxes.Count;
            return box;
        }
    }
}
