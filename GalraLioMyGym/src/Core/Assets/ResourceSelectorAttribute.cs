/*
 * Unity PropertyAttribute that marks a field as a resource choice and carries either a fixed
 * resource Type or a field name string. Each constructor sets at most one of the two and leaves
 * the other null, and both can be changed later through the properties.
 */
using System;

using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
	public class ResourceSelectorAttribute : PropertyAttribute
	{
		private Type resourceType;
		private string typeDonorFieldName;

		public ResourceSelectorAttribute()
		{
			resourceType = null;
			typeDonorFieldName = null;
		}
		
		public ResourceSelectorAttribute(Type resourceType)
		{
			this.resourceType = resourceType;
			typeDonorFieldName = null;
		}
		
		public ResourceSelectorAttribute(string typeDonorFieldName)
		{
			resourceType = null;
			this.typeDonorFieldName = typeDonorFieldName;
		}
		
		public Type ResourceType
		{
			get
			{
				return resourceType;
			}
			set
			{
				resourceType = value;
			}
		}

		public string TypeDonorFieldName
		{
			get
			{
				return typeDonorFieldName;
			}
			set
			{
				typeDonorFieldName = value;
			}
		}
	}
}
