/*
 * Attribute carrying an alternative name, Alias, for one field; neither inherited nor repeatable.
 */
using System;

namespace GalraLio.MyGym.Logic.Serialization
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public class EnumAliasAttribute : Attribute
	{
		public EnumAliasAttribute(string alias)
		{
			Alias = alias;
		}

		public string Alias { get; set; }
	}
}
