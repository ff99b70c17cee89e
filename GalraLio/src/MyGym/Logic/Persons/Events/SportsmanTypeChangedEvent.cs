/*
 * StaticEvent type sent with a sportsman and its new SportsmanType; PersonSportsman sends it when
 * an exercise that changed the type reaches ExerciseComplete.
 */
using UnityEngine;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
	public class SportsmanTypeChangedEvent : StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>
	{
		public delegate void Delegate(PersonSportsman sportsman, SportsmanType newSportsmanType);
	}
}
