/*
 * Shop item types, each mapped by EnumMember to a string. Six of the strings match
 * ShopItemCategory names, while SPORT_RESOURCES has no counterpart there.
 */
using System.Runtime.Serialization;

namespace GalraLio.MyGym.Data
{
	public enum ShopItemType
	{
        [EnumMember (Value = "UNKNOWN")]
		None, 

        [EnumMember(Value = "EQUIPMENTS")]
        Equip, 

        /// <summary>
        /// Interior maps to the PAINTS string, not to a matching name.
        /// </summary>
        [EnumMember(Value = "PAINTS")]
        Interior, 

        [EnumMember(Value = "DECORS")]
        Decor, 

        [EnumMember(Value = "SPORT_EQUIPMENTS")]
        SportEquip,

        [EnumMember(Value = "SPORT_RESOURCES")]
        SportResources,

        [EnumMember(Value = "BANK")]
        Bank
	}
}
