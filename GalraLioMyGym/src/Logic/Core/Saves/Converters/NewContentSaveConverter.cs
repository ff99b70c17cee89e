/*
 * Stands for a version step that needs no data change. It accepts only a save at exactly the
 * "from" version and leaves the JSON untouched, while GoalVersion reports "to".
 */
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
	// ────────────────────────────────────────────────────────────────────────────────
	public class NewContentSaveConverter : IncrementalSaveConverter
	{
		private readonly int from;

		// ────────────────────────────────────────────────────────────────────────────────
		public NewContentSaveConverter(int from, int to)
		{
			this.from      = from;
			// GoalVersion is a getter-only auto-property, so this constructor is the only place it
			// can be set.
			GoalVersion = to;
		}

	    // ────────────────────────────────────────────────────────────────────────────────
	    protected override bool CanConvertFromVersion(int version)
		{
			return version == from;
		}

		// ────────────────────────────────────────────────────────────────────────────────
	    public override int GoalVersion { get; }

	    // ────────────────────────────────────────────────────────────────────────────────
		protected override void ConvertInternal(JObject jObject)
		{
		}		
	}
}
