/*
 * A serializable key that decides whether a person fits a character type by gender, by type name
 * or by both, depending on its match mode.
 */
using System;
using GalraLio.MyGym.Data.Person;


namespace GalraLio.MyGym.View.Actors.Setup
{
	[Serializable]
	public struct CharacterTypeKey
	{
		public CharacterTypeKeyMatchType 	matchType;
		public PersonAppearance.Gender		gender;
		public string						typeName;

		public bool MatchPerson(PersonAppearance appearance, string typeName)
		{
			// Any match mode not listed below matches nobody. Type names are compared with ordinal
			// string equality, so case matters.
			switch (matchType)
			{
				case CharacterTypeKeyMatchType.GenderMatch:
					return this.gender==appearance.gender;
				case CharacterTypeKeyMatchType.TypeNameMatch:
					return this.typeName==typeName;
				case CharacterTypeKeyMatchType.FullMatch:
					return (this.gender==appearance.gender)&&(this.typeName==typeName);
				default:
					return false;
			}
		}
	}
}
