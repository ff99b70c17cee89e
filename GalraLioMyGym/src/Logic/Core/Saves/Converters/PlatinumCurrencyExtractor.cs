/*
 * Moves saves from version 22 to 23 by turning Platinum from a stored resource into a wallet
 * currency. ExtractResource takes the amount out of PlayerProfile.storageData.resources and adds
 * it as a Wallet account. ConvertLaneRewards then retypes lane quest rewards that paid Platinum as
 * a resource, so they match the new currency entry.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class PlatinumCurrencyExtractor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version) => version == 22;
        public override int GoalVersion => 23;
        protected override void ConvertInternal(JObject jObject)
        {
            ExtractResource(jObject);
            ConvertLaneRewards(jObject);
        }

        private void ConvertLaneRewards(JObject jObject)
        {
            var questDatas = jObject["LaneQuestPersistentData"]?["questDatas"] as JArray;
            if (questDatas == null)
            {
                return;
            }

            // Walk through rewards and get change reward to Platinum
            foreach (var questData in questDatas)
            {
                var rewards = questData["rewards"] as JArray;
                foreach (var reward in rewards)
                {
                    var type = reward["rewardType"].Value<string>();
                    var itemId = reward["itemId"].Value<string>();
                    if (type == "Resource" && itemId == "Platinum")
                    {
                        reward["rewardType"] = "Platinum";
                    }
                }
            }
        }

        private static void ExtractResource(JObject jObject)
        {
            var platinumCurrency = "Platinum"; 
            var platinumResource = jObject["PlayerProfile"]?["storageData"]?["resources"]?[platinumCurrency];

            // A missing resource entry gives an amount of 0, so the wallet still gets a Platinum
            // account.
            var amount = platinumResource != null ? platinumResource.Value<int>() : 0;
            // Removing the parent JProperty deletes the whole "Platinum" key, not only its value,
            // so the old storage entry is gone before the wallet entry is added.
            platinumResource?.Parent.Remove();

            var accounts = jObject["Wallet"]?["accounts"] as JArray;

            if (accounts == null) return;

            // The new account goes in as the second entry, right after the first existing account;
            // for example [A, B] becomes [A, Platinum, B].
            accounts.First.AddAfterSelf(new JObject(
                new JProperty("currency", platinumCurrency),
                new JProperty("amount", amount)
                ));
        }
    }
}
