/*
 * Upgrades a raw JSON save to version 18. It copies the player's coins and fitBucks into a new
 * top-level Wallet object with one account per currency. The original profile fields are left in
 * place.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class WalletExtractor : IncrementalSaveConverter
    {
        /// <summary>
        /// Every version up to 17 qualifies, so a version 12 save converts and a version 18 save
        /// does not.
        /// </summary>
        protected override bool CanConvertFromVersion(int version)
        {
            return version <= 17;
        }

        protected override int GoalVersion => 18;

        protected override void ConvertInternal(JObject jObject)
        {
            // If PlayerProfile or data is missing, the lookup yields null and the next index
            // throws. Adding Wallet also throws if the save already has that key.
            var coins = jObject["PlayerProfile"]["data"]["coins"].Value<int>();
            var fitBucks = jObject["PlayerProfile"]["data"]["fitBucks"].Value<int>();

            jObject.Add(new JProperty("Wallet", new JObject(
                new JProperty("accounts", new JArray(
                        new JObject(
                            new JProperty("currency", "Coins"),
                            new JProperty("amount", coins)
                        ),
                        new JObject(
                            new JProperty("currency", "FitBucks"),
                            new JProperty("amount", fitBucks)
                        )
                    )
                )
            )));
        }
    }
}
