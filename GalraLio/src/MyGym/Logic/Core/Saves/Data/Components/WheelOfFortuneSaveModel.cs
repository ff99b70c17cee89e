/*
 * Stores the spins made, views made and a timer for the wheel of fortune.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("WheelOfFortuneData")]
    public class WheelOfFortuneSaveModel : IComponentSave
    {
        [JsonProperty("spinsMade")]
        public int SpinsMade { get; set; }

        [JsonProperty("viewsMade")]
        public int ViewsMade { get; set; }

        [JsonProperty("timer")]
        public TimerFloat Timer { get; set; }
    }
}
