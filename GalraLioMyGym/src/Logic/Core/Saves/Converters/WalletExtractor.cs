/*
 * Adds a top-level "Wallet" object to a save's JSON tree for saves at version 17 or lower, raising
 * them to version 18. It reads "coins" and "fitBucks" from PlayerProfile.data and writes each as
 * one currency account.
 */
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using UnityEngine;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class WalletExtractor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version <= 17;
        }

        public override int GoalVersion => 18;

        protected override void ConvertInternal(JObject jObject)
        {
            int coins = jObject["PlayerProfile"]["data"]["coins"].Value<int>();
            int fitBucks = jObject["PlayerProfile"]["data"]["fitBucks"].Value<int>();
            // JObject.Add throws if a "Wallet" property already exists. The save is missing a
            // PlayerProfile or data node makes the indexers above fail before this line.
            jObject.Add(new JProperty("Wallet", new JObject(new JProperty("accounts", new JArray(
                    new JObject(new JProperty("currency", "Coins"), new JProperty("amount", coins)),
                    new JObject(new JProperty("currency", "FitBucks"), new JProperty("amount", fitBucks)))))));
        }
    }
}
