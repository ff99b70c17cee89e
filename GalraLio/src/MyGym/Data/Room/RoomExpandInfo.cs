/*
 * Table row for one room expansion, found by a Key of expand level and room name. It holds the
 * coin cost, four resource counts, a style bonus, a duration, an unlock level and the size growth,
 * and CreateCost turns it into a Cost.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Room
{
	public class RoomExpandInfo
	{
		/// <summary>
		/// Value key with field equality so rows can be looked up by level and room; Equals, == and
		/// != all agree.
		/// </summary>
		public struct Key
		{
			[CSVName("Expand Level")]
			public int expandLevel;
			[CSVName("Room Name")]
			public string roomName;

			public Key(int expandLevel, string roomName)
			{
				this.expandLevel = expandLevel;
				this.roomName = roomName;
			}

			public override bool Equals(object obj)
			{
				// Boxed values of any other type are never equal.
				if(!(obj is Key))
					return false;
				Key key = (Key)obj;
				return key == this;
			}

			public override string ToString()
			{
				// Formats as level:room, e.g. level 2 of room Yoga gives "2:Yoga".
				return string.Format("{0}:{1}", expandLevel, roomName);
			}

			public override int GetHashCode()
			{
				// Equal keys give equal hashes because both parts come from the compared fields.
				return expandLevel.GetHashCode() ^ roomName.GetHashCode();
			}

			public static bool operator==(Key p1, Key p2)
			{
				return p1.expandLevel == p2.expandLevel && p1.roomName  == p2.roomName;
			}

			public static bool operator!=(Key p1, Key p2)
			{
				return p1.expandLevel != p2.expandLevel || p1.roomName  != p2.roomName;
			}
		}
	
		[CSVName("Cost")]
		public int  cost;

		[CSVName("Resource1")]
		public int resource1;

		[CSVName("Resource2")]
		public int resource2;

		[CSVName("Resource3")]
		public int resource3;

		[CSVName("Resource4")]
		public int resource4;

		[CSVName("Add Style")]
		public int addStyle;

		/// <summary>
		/// DataRow.InitObject assigns only int, string and bool fields, so it leaves this TimeSpan
		/// untouched.
		/// </summary>
		[CSVName("Duration")]
		public TimeSpan duration;

		[CSVName("Unlock Level")]
		public int  unlockLevel;

		[CSVName("Expand Width")]
		public int expandWidth;

		[CSVName("Expand Height")]
		public int expandHeight;

		/// <summary>
		/// The price of this expansion: the coins and the four building materials (bricks, cement,
		/// rulers, drills for resource1..4); materials of count 0 are left out.
		/// </summary>
		public Cost CreateCost()
		{
			// unlockLevel becomes the cost's level and cost its coin value.
			var result = new Cost(Cost.CostType.ResourcesAndCoins, cost, unlockLevel);
			result.AddResource(Storable.OfType<Brick>(), resource1);
			result.AddResource(Storable.OfType<Cement>(), resource2);
			result.AddResource(Storable.OfType<Ruler>(), resource3);
			result.AddResource(Storable.OfType<Drill>(), resource4);
			return result;
		}

		public static Key CreateKey(int expandLevel, string roomName)
		{
			return new Key(expandLevel, roomName);
		}
	}
}
