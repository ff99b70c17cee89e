/*
 * Saved wheel state stored under the WheelOfFortuneData key: spins used, rewarded views watched,
 * and the cooldown timer, which LogicWheelOfFortune keeps null while no cooldown exists.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("WheelOfFortuneData")]
    public class WheelOfFortuneSaveModel : IComponentSave
    {
        [JsonProperty(PropertyName = "spinsMade")]
        public int SpinsMade { get; set; }

        [JsonProperty(PropertyName = "viewsMade")]
        public int ViewsMade { get; set; }

        [JsonProperty(PropertyName = "timer")]
        public TimerFloat Timer { get; set; }
    }
}
