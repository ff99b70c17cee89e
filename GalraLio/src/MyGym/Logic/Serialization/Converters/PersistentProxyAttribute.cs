/*
 * Names the single field that PersistentProxyConverter writes and reads in place of the whole
 * object of the marked class or struct; subclasses inherit the attribute.
 */
using System;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
	public class PersistentProxyAttribute : Attribute
	{
		public PersistentProxyAttribute(string persistentFieldName) {
			this.persistentFieldName = persistentFieldName;
		}

		public string persistentFieldName { get; set; }
	}
}
