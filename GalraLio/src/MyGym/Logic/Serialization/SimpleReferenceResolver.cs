/*
 * Gives Json.NET reference ids for objects during a save and maps ids back to objects during a
 * load. Both directions are kept in one one-to-one two-way dictionary. The context argument is
 * ignored, so every id lives in this instance for its whole life.
 */
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Core.Collections;


namespace GalraLio.MyGym.Logic.Serialization
{
	/// <summary>
	/// A simple implementation of IReferenceResolver interface to be used by the Json.Net saver.
	/// </summary>
	public class SimpleReferenceResolver : IReferenceResolver
	{
		#region Variables

		private int _referenceCount;
		BiDictionaryOneToOne<string, object> mappings;		

		#endregion


		#region Constructors

		public SimpleReferenceResolver() {
			mappings = new BiDictionaryOneToOne<string,object>();
		}

		#endregion


		#region IReferenceResolver

		public object ResolveReference(object context, string reference)
		{
			object value;
			mappings.TryGetByFirst(reference, out value);
			return value;

		}

		public string GetReference(object context, object value)
		{
			string reference;
			if (!mappings.TryGetBySecond(value, out reference))
			{
				// Ids are counter values formatted in invariant culture: the first new object gets
				// "1", the next "2", and an object that is already mapped keeps its id.
				_referenceCount++;
				reference = _referenceCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
				mappings.Add(reference, value);
			}
			return reference;
		}

		public void AddReference(object context, string reference, object value)
		{
			// Used while reading; it records the id taken from the JSON without advancing the
			// counter.
			mappings.Add(reference, value);
		}

		public bool IsReferenced(object context, object value)
		{
			string reference;
			return mappings.TryGetBySecond(value, out reference);
		}

		#endregion
	}
}
