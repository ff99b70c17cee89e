/*
 * Migrates a save's JSON from version 27 to 28. Under "DailyQuests", the quest type "DailyQuest"
 * is renamed to "BackPack" in two places: as a key of "lastClaimed" and as the "dailyQuestType"
 * value of each "questsData" entry. Each entry's "rewardResource" string also becomes an object
 * keyed by that resource name. Either block is skipped when its node is missing or of another JSON
 * type.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class DailyTypeConvertor : IncrementalSaveConverter
    {
        private const int FromVersion = 27;
        private const int ToVersion   = 28;

        private const string ObsoleteNameType  = "DailyQuest";
        private const string NewestNameType = "BackPack";

        public override int GoalVersion => ToVersion;

        protected override bool CanConvertFromVersion(int version)
        {
            return version == FromVersion;
        }

        protected override void ConvertInternal(JObject jObject)
        {
            // 1. Convert DailyQuestWrapper.lastClaimed current save => change key ObsoleteNameType to NewestNameType
            if (jObject["DailyQuests"]?["lastClaimed"] is JObject lastClaimedData)
            {
                // Keys are copied into a fresh object because a JObject key can't be renamed in
                // place while it is being enumerated. Entries keep their order. If both old and
                // new names are present, Add throws on the duplicate key.
                var converted = new JObject();
                foreach (var entry in lastClaimedData)
                {
                    converted.Add(entry.Key.Equals(ObsoleteNameType) ? NewestNameType : entry.Key, entry.Value);
                }

                jObject["DailyQuests"]["lastClaimed"] = converted;
            }
            
            
            // 2. Convert DailyQuestWrapper.questsData => change dailyQuestType key from ObsoleteNameType to NewestNameType
            //                                             and reward into resource format
            if (jObject["DailyQuests"]?["questsData"] is JArray dailyQuestsData)
            {
                foreach (var item in dailyQuestsData)
                {
                    // Change key
                    if (item["dailyQuestType"].Value<string>().Equals(ObsoleteNameType))
                    {
                        item["dailyQuestType"] = NewestNameType;
                    }
                    
                    //upate rewardResource type and add it to save
                    string rewardResourceType = item["rewardResource"].Value<string>();
                    // For example, "Gems" becomes {"Gems": 1}, meaning one unit of that resource.
                    // A null or empty string becomes an empty object.
                    if (!string.IsNullOrEmpty(rewardResourceType))
                    {
                        item["rewardResource"] = new JObject()
                        {
                            {rewardResourceType, 1}
                        };
                    }
                    else
                    {
                        item["rewardResource"] = new JObject();
                    }
                }
            }
        }
    }
}
