/*
 * Describes where a character should go, in one of four modes: room coordinates with a heading, a
 * named zone, a piece of equipment with an optional nav point prefix and exercise tier, or another
 * person. A few private fields are reused across modes. Each public accessor returns its value
 * only for the mode that owns it and gives null or an invalid id otherwise. Equality and hashing
 * cover every stored field except distanceMultiplier, so destinations that differ only in it
 * compare equal.
 */
using System;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
	[Serializable]
	public struct CharacterDestination
	{
		/// <summary>
		/// Coordinates is 0, so default(CharacterDestination) is a Coordinates destination with
		/// every field at its default.
		/// </summary>
		public enum Mode
		{
			Coordinates = 0,
			Zone,
			Equipment,
			Person
		}


		/// <summary>
		/// Exposes the reserved zone name "_room" for building Zone destinations that cover the
		/// whole room.
		/// </summary>
		public static string wholeRoom { get { return zoneNameWholeRoom; } }


		public Mode mode { get { return mode_; } }
		public RoomCoordinates coordinates { get { return coordinates_; } }
		/// <summary>
		/// Mode-gated: a Person destination, for example, gives null here and
		/// EquipmentData.InvalidId for equipmentId, while characterId returns its stored id.
		/// </summary>
		public string zoneName { get { return mode == Mode.Zone ? stringMultiValue_ : null; } }
		public string navPointNamePrefix { get { return mode == Mode.Equipment ? stringMultiValue_ : null; } }
		public int equipmentId { get { return mode == Mode.Equipment ? intMultiValue_ : EquipmentData.InvalidId; } }
		public int characterId { get { return mode == Mode.Person ? intMultiValue_ : PersonData.InvalidId; } }
		public int exerciseTier { get { return mode == Mode.Equipment ? exerciseTier_ : InvalidExerciseTier; } }
		/// <summary>
		/// Not mode-gated: it reads the shared int slot, which holds a heading only in Coordinates
		/// mode.
		/// </summary>
		public float heading { get { return intMultiValue_; } }

		/// <summary>
		/// True for the two modes that refer to another object by id rather than to a fixed place.
		/// </summary>
		public bool isDynamic { get { return mode_ == Mode.Person || mode_ == Mode.Equipment; } }

		/// <summary>
		/// Not part of equality or the hash. It defaults to 0, except in the Person constructor,
		/// where it defaults to 1.
		/// </summary>
		public float distanceMultiplier { get; private set; }


		private Mode mode_;

		//.. data depends on mode:
		private RoomCoordinates coordinates_; // mode == Mode.Coordinates
		private string stringMultiValue_; // mode == Mode.Zone or .Equipment
		private int intMultiValue_; // mode == Mode.Coordinates (heading) or .Equipment or .Person
		private int exerciseTier_; // mode == Mode.Equipment(InvalidExerciseTier by default)

		
		const string zoneNameWholeRoom = "_room";
		/// <summary>
		/// Marks that no exercise tier was given; exerciseTier also returns it outside Equipment
		/// mode.
		/// </summary>
		const int InvalidExerciseTier = -1;


		//=============================================================================================================
		public CharacterDestination(string zoneName, float distanceMultiplier = 0)
		{
			// Every constructor assigns all fields, as a struct constructor must before it
			// returns.
			this.mode_ = Mode.Zone;
			this.stringMultiValue_ = zoneName;
			this.coordinates_ = new RoomCoordinates();
			this.intMultiValue_ = 0;
			this.exerciseTier_ = InvalidExerciseTier;

			this.distanceMultiplier = distanceMultiplier;
		}

		//-------------------------------------------------------------------------------------------------------------
		public CharacterDestination(RoomCoordinates coordinates)
		{
			// Heading and distanceMultiplier both stay 0.
			this.mode_ = Mode.Coordinates;
			this.stringMultiValue_ = null;
			this.coordinates_ = coordinates;
			this.intMultiValue_ = 0;
			this.exerciseTier_ = InvalidExerciseTier;

			this.distanceMultiplier = 0;
		}

		//-------------------------------------------------------------------------------------------------------------
		public CharacterDestination(RoomCoordinates coordinates, float headingDegrees, float distanceMultiplier = 0)
		{
			this.mode_ = Mode.Coordinates;
			this.stringMultiValue_ = null;
			this.coordinates_ = coordinates;
			// The cast truncates toward zero, so 90.7 degrees is stored as 90 and -10.5 as -10.
			this.intMultiValue_ = (int)headingDegrees;
			this.exerciseTier_ = InvalidExerciseTier;

			this.distanceMultiplier = distanceMultiplier;
		}

		//-------------------------------------------------------------------------------------------------------------
		public CharacterDestination(IEquipmentInfo equipmentInfo, int exerciseTier = InvalidExerciseTier, float distanceMultiplier = 0)
		{
			this.mode_ = Mode.Equipment;
			this.stringMultiValue_ = null;
			this.coordinates_ = new RoomCoordinates();
			// Only equipmentInfo.id is kept, not the info object; a null equipmentInfo throws
			// here.
			this.intMultiValue_ = equipmentInfo.id;
			this.exerciseTier_ = exerciseTier;

			this.distanceMultiplier = distanceMultiplier;
		}

		//-------------------------------------------------------------------------------------------------------------
		public CharacterDestination(IEquipmentInfo equipmentInfo, string navPointNamePrefix, int exerciseTier = InvalidExerciseTier, float distanceMultiplier = 0)
		{
			this.mode_ = Mode.Equipment;
			// Same as the previous constructor but keeps a nav point name prefix in the string
			// slot, which ToString then appends.
			this.stringMultiValue_ = navPointNamePrefix;
			this.coordinates_ = new RoomCoordinates();
			this.intMultiValue_ = equipmentInfo.id;
			this.exerciseTier_ = exerciseTier;

			this.distanceMultiplier = distanceMultiplier;
		}

		//-------------------------------------------------------------------------------------------------------------
		public CharacterDestination(IPersonInfo personInfo, float distanceMultiplier = 1)
		{
			this.mode_ = Mode.Person;
			this.stringMultiValue_ = null;
			this.coordinates_ = new RoomCoordinates();
			// Only the person's id is stored.
			this.intMultiValue_ = personInfo.id;
			this.exerciseTier_ = InvalidExerciseTier;

			this.distanceMultiplier = distanceMultiplier;
		}

		//-------------------------------------------------------------------------------------------------------------
		public override bool Equals(object obj)
		{
			// Anything that is not a CharacterDestination, null included, is unequal. Otherwise
			// the comparison defers to operator ==.
			if (!(obj is CharacterDestination))
			{
				return false;
			}

			CharacterDestination lhs = (CharacterDestination)obj;
			return lhs == this;
		}

		//-------------------------------------------------------------------------------------------------------------
		public override int GetHashCode()
		{
			// XOR of the same fields that == compares, so equal destinations always hash alike;
			// distanceMultiplier is left out to match.
			return this.mode_.GetHashCode() ^ (this.stringMultiValue_ != null ? this.stringMultiValue_.GetHashCode() : 0) ^ this.coordinates_.GetHashCode() ^ this.intMultiValue_.GetHashCode() ^ this.exerciseTier_.GetHashCode();
		}

		//-------------------------------------------------------------------------------------------------------------
		public static bool operator ==(CharacterDestination p1, CharacterDestination p2)
		{
			// The string slot is compared by value, as C# string == does.
			return p1.mode == p2.mode && p1.stringMultiValue_ == p2.stringMultiValue_ &&
				p1.coordinates_ == p2.coordinates_ && p1.intMultiValue_ == p2.intMultiValue_ && p1.exerciseTier_ == p2.exerciseTier_;
		}

		//-------------------------------------------------------------------------------------------------------------
		public static bool operator !=(CharacterDestination p1, CharacterDestination p2)
		{
			// Field-by-field negation of ==.
			return p1.mode != p2.mode || p1.stringMultiValue_ != p2.stringMultiValue_ ||
				p1.coordinates_ != p2.coordinates_ || p1.intMultiValue_ != p2.intMultiValue_ || p1.exerciseTier_ != p2.exerciseTier_;
		}

		//-------------------------------------------------------------------------------------------------------------
		public override string ToString()
		{
			switch (mode)
			{
			case Mode.Coordinates:
				return string.Format("Coords: [{0}]:{1}", coordinates, heading); 
			case Mode.Zone:
				return string.Format("Zone: '{0}'", zoneName); 
			case Mode.Equipment:
				// The prefix is shown only when one is set, for example "Equip: 12:-1" or "Equip:
				// 12:2-prefix".
				return stringMultiValue_ == null ? string.Format("Equip: {0}:{1}", equipmentId, exerciseTier) : string.Format("Equip: {0}:{1}-{2}", equipmentId, exerciseTier, navPointNamePrefix); 
			case Mode.Person:
				// Person text shows distanceMultiplier where other modes show a tier or heading.
				return string.Format("Person: {0}:{1}", characterId, distanceMultiplier); 
			default:
				return base.ToString();
			}
		}
	}
}
