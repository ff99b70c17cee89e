/*
 * Lists quest reward kinds. EnumAliasConverter serialises them through the alias string set on
 * each member.
 */
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    
    [Newtonsoft.Json.JsonConverter(typeof(EnumAliasConverter))]
    public enum QuestRewardType
    {
        /// <summary>
        /// Alias and member name differ in spelling here.
        /// </summary>
        [EnumAlias("coinsAndExpirience")]
        CoinsAndExperience,
        [EnumAlias("becameSportsmen")]
        BecameSportsmen
    }
}
