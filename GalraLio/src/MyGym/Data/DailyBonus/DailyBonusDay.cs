/*
 * A bonus day's level, a mandatory box and a pool of boxes handed out in shuffled order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
	public class DailyBonusDay
	{
		public int dayIdx = 1;
		public int level = 1;
		public DailyBonusBox mandatoryBox;
		public List<DailyBonusBox> boxes = new List<DailyBonusBox>();

		public DailyBonusBox randomBox { get { return this.GetRandomBox(); } }
		int boxIdx;

		DailyBonusBox GetRandomBox()
		{
			// Each pass starts with a fresh shuffle into a new list, so every box comes out once
			// before any repeats; an empty list throws at the index.
			if (boxIdx == 0)
				boxes = boxes.OrderBy(a => Guid.NewGuid()).ToList();

			DailyBonusBox box = boxes[boxIdx];
			boxIdx++;
			boxIdx %= boxes.Count;
			return box;
		}
	}
}
