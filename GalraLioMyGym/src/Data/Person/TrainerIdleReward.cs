/*
 * Settings for a trainer idle reward, read from JSON. Each property is bound to a fixed camelCase
 * key. Json.NET can fill the private setters because of the JsonProperty attribute, so other code
 * can read the values but can't change them. No computation happens here.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Data.Person
{
	[JsonObject]
	public sealed class TrainerIdleReward
	{
		[JsonProperty("minimumThresholdInSeconds")]
		public float MinimumThresholdInSeconds { get; private set; }

		[JsonProperty("fitBucksCost")]
		public int FitBucksCost { get; private set; }

		[JsonProperty("coinsAmountPowerCoefficient")]
		public float CoinsAmountPowerCoefficient { get; private set; }

		[JsonProperty("coinsAmountCorrectionCoefficient")]
		public float CoinsAmountCorrectionCoefficient { get; private set; }

		[JsonProperty("hardLimitDurationInSeconds")]
		public float HardLimitDurationInSeconds { get; private set; }

		[JsonProperty("multiplyCoefficient")]
		public float MultiplyCoefficient { get; private set; }
	}
}
