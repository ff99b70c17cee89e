/*
 * One CSV row holding a trainer name with its id.
 */
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data
{
	public class TrainerName
	{
		public int id;
		
		[CSVName("Name")]
		public string name;
	}
}
