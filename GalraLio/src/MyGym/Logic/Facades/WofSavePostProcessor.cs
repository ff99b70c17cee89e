using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Facades
{
	public class WofSavePostProcessor
	{
		/// <summary>
		/// Normalizes the wheel-of-fortune save after loading so spins, views and the reset timer
		/// agree. Afterwards SpinsMade is at most ViewsMade, and ViewsMade is at most spinsMax.
		/// </summary>
		public void PostProcess(WheelOfFortuneSaveModel data, int spinsMax, int secondsToReset)
		{
			if (data.Timer == null && data.SpinsMade >= spinsMax) {
				if (data.ViewsMade <= data.SpinsMade) {
					// Start timer when all spins are used and all views used.
					data.Timer = new TimerFloat(secondsToReset);
				} else {
					// Views exceed the maximum: bring both counters back so that views match the maximum.
					var amount = data.ViewsMade - spinsMax;
					data.ViewsMade -= amount;
					data.SpinsMade -= amount;
					data.SpinsMade = Mathf.Max(0, data.SpinsMade);
				}
			}
			// A timer only makes sense while all spins are used, so it is dropped if the counters
			// fell below the maximum.
			if (data.Timer != null) {
				if (data.SpinsMade < spinsMax) {
					data.Timer = null;
				}
			}
			// Example: spinsMax 3, views 5, spins 4 gives amount 2, so views become 3 and spins
			// become 2, which stay after this clamp.
			data.SpinsMade = Mathf.Min(data.SpinsMade, data.ViewsMade, spinsMax);
			data.ViewsMade = Mathf.Min(data.ViewsMade, spinsMax);
		}
	}
}
