/*
 * JSON item of a daily bonus with paid and top flags, plus a reward and an unlock price as Costs;
 * it starts closed.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Serializable;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
	[JsonObject]
	public class DailyBonusItemData
	{
		public bool paid;
		public bool isTop;

		public Cost reward      = new Cost();
		public Cost unlockPrice = new Cost();

		public bool closed = true;
	}
}
