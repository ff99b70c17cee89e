using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    /// <summary>The TV box: a video that pays Reward bucks.</summary>
    [JsonObject]
    public class TvBox : PlacementConfig
    {
        [JsonProperty("reward")]
        public int Reward { get; set; }
    }

    /// <summary>The wheel of fortune: Views spins a day, reset after Reset seconds.</summary>
    [JsonObject]
    public class WheelOfFortune : PlacementConfig
    {
        [JsonProperty("views")]
        public int Views { get; set; }

        [JsonProperty("reset")]
        public int Reset { get; set; }
    }

    /// <summary>The video that multiplies the level-up reward: currencies and resources by their own factor.</summary>
    [JsonObject]
    public class LevelUpReward : PlacementConfig
    {
        [JsonProperty("multiplierCurrency")]
        public int MultiplierCurrency { get; set; } = 1;

        [JsonProperty("multiplierResource")]
        public int MultiplierResource { get; set; } = 1;
    }

    /// <summary>The video that collects an idle trainer's reward.</summary>
    [JsonObject]
    public class IdleTrainerReward : PlacementConfig
    {
    }
}
