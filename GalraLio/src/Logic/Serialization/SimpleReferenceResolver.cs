/*
 * Maps Json.NET reference ids to objects in both directions, using one table for both reading and
 * writing. The context argument is never used.
 */
using Core.Collections;
using Newtonsoft.Json.Serialization;
using System.Globalization;

namespace Logic.Serialization
{
	public class SimpleReferenceResolver : IReferenceResolver
	{
		private int _referenceCount;

		private BiDictionaryOneToOne<string, object> mappings;

		public SimpleReferenceResolver()
		{
			this.mappings = new BiDictionaryOneToOne<string, object>();
		}

		public object ResolveReference(object context, string reference)
		{
			object value;
			this.mappings.TryGetByFirst(reference, out value);
			return value;
		}

		public string GetReference(object context, object value)
		{
			string reference;
			if (!this.mappings.TryGetBySecond(value, out reference))
			{
				// Ids come from a counter that is bumped before use, so the first new object gets
				// "1" and the second gets "2".
				this._referenceCount++;
				reference = this._referenceCount.ToString(CultureInfo.InvariantCulture);
				this.mappings.Add(reference, value);
			}
			return reference;
		}

		public void AddReference(object context, string reference, object value)
		{
			this.mappings.Add(reference, value);
		}

		/// <summary>
		/// Checks for an existing mapping only and never adds one.
		/// </summary>
		public bool IsReferenced(object context, object value)
		{
			string reference;
			return this.mappings.TryGetBySecond(value, out reference);
		}
	}
}
