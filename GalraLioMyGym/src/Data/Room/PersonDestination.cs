/*
 * Destination aimed at a character, storing only the person info's id; IsDynamic is true and the
 * distance multiplier defaults to 1.
 */
using System;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
	[Serializable]
	public class PersonDestination : Destination
	{
		public PersonDestination(IPersonInfo personInfo, float distanceMultiplier = 1f) : base(distanceMultiplier)
		{
			CharacterId = personInfo.id;
		}
		/// <summary>
		/// Getter-only, but virtual so subclasses may override it.
		/// </summary>
		public virtual int CharacterId { get; }

		public override bool IsDynamic => true;
	}
}
