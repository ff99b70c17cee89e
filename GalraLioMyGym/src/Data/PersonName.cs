/*
 * One CSV row of a person name, flagged male, female or both.
 */
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data
{
	public class PersonName
	{
		public int id;

		[CSVName("Name")]
		public string name;

		[CSVName("Male")]
		public bool male;

		[CSVName("Female")]
		public bool female;
	}
}
