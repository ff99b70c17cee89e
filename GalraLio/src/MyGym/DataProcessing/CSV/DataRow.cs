/*
 * Read-only view of one CSV row as a string dictionary over parallel key and value arrays, plus
 * the row's index. Lookups search the keys linearly. GetInt, GetBool and GetString turn missing or
 * empty cells into defaults, and InitObject uses them to fill an object's fields by reflection.
 * Every mutating member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalraLio.MyGym.DataProcessing.CSV
{
	public class DataRow : IDictionary<string, string>
	{
		string[] keys_;
		string[] values_;
		int idx_;

		public DataRow(int idx, string[] keys, string[] values)
		{
			// The arrays are stored, not copied, so changes to the caller's arrays show through.
			this.idx_ = idx;
			this.keys_   = keys;
			this.values_ = values;
		}

		public ICollection<string> Keys   { get { return this.keys_; } }
		public ICollection<string> Values { get { return this.values_; } }

		public int Count { get { return this.keys_.Length; } }

		public bool IsReadOnly { get { return true; } }

		public string this[string key] {
			get {
				if (key == null)
					throw new ArgumentNullException("key");

				// Linear search; with duplicate headers the first one wins.
				int index = Array.IndexOf(this.keys_, key);
				if (index >= 0)
					return this.values_[index];

				throw new KeyNotFoundException(string.Format("The given key ({0}) was not present in the dictionary.", key));
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public int id {
			get {
				// Reads the "id" column, or -1 when it is absent or empty.
				return GetInt("id", -1);
			}
		}

		public int idx {
			get {
				return idx_;
			}
		}

		public string this[int idx] {
			get {
				if(idx>=0 && idx<values_.Length)
					return values_[idx];
				throw new ArgumentOutOfRangeException("idx");
			}
		}

		public int GetInt(string key, int defaultValue=-1)
		{
			string result = string.Empty;
			if(TryGetValue(key, out result))
			{
				if (result == string.Empty)
					return defaultValue;
				// Non-numeric text makes int.Parse throw FormatException; "42" gives 42 and ""
				// gives the default.
				return int.Parse(result);
			}
			return defaultValue;
		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			string result = string.Empty;
			if(TryGetValue(key, out result))
			{
				if (result == string.Empty)
					return defaultValue;
				// Cells must be numbers: "1" or "5" give true, "0" gives false, and "true" throws
				// FormatException.
				return int.Parse(result) != 0;
			}
			return defaultValue;
		}

		public string GetString(string key, string defaultValue = "")
		{
			string result = string.Empty;
			if(TryGetValue(key, out result))
			{
				// A present but empty cell returns "", not defaultValue.
				return result;
			}
			return defaultValue;
		}

		public void InitObject<T>(ref T obj)
		{
			// obj must not be null, since GetType on it would throw.
			Type objType = obj.GetType();
			object box = null;

			// A struct is boxed once so every SetValue writes into the same copy, then unboxed
			// back into obj; calling SetValue on obj itself would box a new copy each call and
			// lose the writes.
			if(objType.IsValueType)
			{
				box = obj;
			}

			// Non-public fields are included, so protected fields such as DailyBonusReward._reward
			// are filled too.
			FieldInfo[] fields = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			for(int i = 0, n = fields.Length; i < n; ++i)
			{
				FieldInfo field = fields[i];
				CSVNameAttribute csvNameAttribute = (CSVNameAttribute)Attribute.GetCustomAttribute(field, typeof(CSVNameAttribute), true);
				// Missing columns still overwrite the field with the getter default (-1, "" or
				// false); fields of other types are left alone.
				if (field.FieldType == typeof(int))
				 	field.SetValue(box == null? obj : box, GetInt(csvNameAttribute != null? csvNameAttribute.CSVName : field.Name));
				else if (field.FieldType == typeof(string))
					field.SetValue(box == null? obj : box, GetString(csvNameAttribute != null? csvNameAttribute.CSVName : field.Name));
				else if (field.FieldType == typeof(bool))
					field.SetValue(box == null? obj : box, GetBool(csvNameAttribute != null? csvNameAttribute.CSVName : field.Name));
			}

			if(box != null)
			{
				obj = (T)box;
			}
		}

		#region IDictionary<string, string> implementations
		public void Add(string key, string value)
		{
			throw new NotSupportedException();
		}

		public bool ContainsKey(string key)
		{
			// Unlike the indexer, a null key doesn't throw here.
			return Array.IndexOf(this.keys_, key) >= 0;
		}

		public bool Remove(string key)
		{
			throw new NotSupportedException();
		}

		public bool TryGetValue(string key, out string value)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			int index = Array.IndexOf(this.keys_, key);
			if (index >= 0)
			{
				value = this.values_[index];
				return true;
			}
			value = null;
			return false;
		}

		public void Add(KeyValuePair<string, string> item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(KeyValuePair<string, string> item)
		{
			// Compares pair by pair up to the shorter array.
			for(int i = 0, n = Math.Min(keys_.Length, values_.Length); i < n; i++)
				if (keys_[i] == item.Key && values_[i] == item.Value)
					return true;
			return false;
		}

		public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public bool Remove(KeyValuePair<string, string> item)
		{
			throw new NotSupportedException();
		}


		public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>> GetEnumerator()
		{
			for(int i = 0; i < keys_.Length; i++) {
				// Keys without a matching value yield null, so every key is enumerated even when
				// there are fewer values.
				yield return new System.Collections.Generic.KeyValuePair<string, string>(keys_[i], i>=values_.Length? null : values_[i]);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			for(int i = 0; i < keys_.Length; i++) {
				yield return new System.Collections.Generic.KeyValuePair<string, string>(keys_[i], i>=values_.Length? null : values_[i]);
			}
		}

		#endregion
	}
}
