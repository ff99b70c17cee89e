/*
 * One CSV row held as parallel arrays, where the value at index i belongs to the key at index i;
 * it is read by key name or by column index.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    public class CsvData
    {
        readonly string[] keys;
        readonly string[] values;

        public ICollection<string> Keys
        {
            // Returns the array itself typed as ICollection, which is read-only through that
            // interface: Add or Remove throw NotSupportedException.
            get { return keys; }
        }

        public CsvData(string[] keys, string[] values)
        {
            this.keys = keys;
            this.values = values;
        }


        public string this[string key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException("key");
                // Linear search where the first match wins, so a repeated key hides later columns;
                // if "Price" is at index 2, the result is values[2].
                int index = Array.IndexOf(keys, key);

                if (index >= 0) return values[index];

                throw new KeyNotFoundException(string.Format("The given key ({0}) was not present in the dictionary.", key));
            }
        }

        public string this[int idx]
        {
            get
            {
                // Bounds are checked against values, not keys, so an index past the end of a short
                // row throws ArgumentOutOfRangeException.
                if (idx >= 0 && idx < values.Length) return values[idx];
                throw new ArgumentOutOfRangeException("idx");
            }
        }
    }
}
