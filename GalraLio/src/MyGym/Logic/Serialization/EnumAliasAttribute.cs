/*
 * Attribute that attaches a string alias to a single field. AttributeUsage limits it to fields and
 * one instance per field, and it is not inherited.
 */
using System;

namespace GalraLio.MyGym.Logic.Serialization
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public class EnumAliasAttribute : Attribute
	{
		public EnumAliasAttribute(string alias)
		{
			this.Alias = alias;
		}
		public string Alias { get; set; }
	}
}
