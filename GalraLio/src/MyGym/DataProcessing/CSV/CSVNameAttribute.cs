/*
 * Names the CSV column a field is read from; DataRow.InitObject falls back to the field name when
 * the attribute is absent.
 */
using System;

namespace GalraLio.MyGym.DataProcessing.CSV
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public class CSVNameAttribute : Attribute
	{
		string csvName;

		public CSVNameAttribute(string csvName)
		{
			this.csvName = csvName;
		}

		public string CSVName { get { return this.csvName; } }
	}
}
