/*
 * Sport quest reward kinds, serialized through EnumAliasConverter, with alias strings attached to
 * FitPoints and Experience.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    [JsonConverter (typeof (EnumAliasConverter))]
    public enum SportQuestRewardType
    {
        Coin, 
        [EnumAlias ("LeaderboardScore")] FitPoints, Resource, [EnumAlias ("Expirience")] Experience, Fitbucks, Platinum
    }
}
