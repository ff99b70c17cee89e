/*
 * Resource kinds grouped by prefix: equipment, expansion, storage, sport, platinum, fruit and
 * juice, with None as zero.
 */
namespace GalraLio.MyGym.Data.PlayerProfile
{
	public enum ResourceType
	{
	    None,
        /// <summary>
        /// Values run in sequence, so Storage_01 is 6, and inserting a member shifts every later
        /// value.
        /// </summary>
        Equip_01,

        Expand_01,
        Expand_02,
        Expand_03,
        Expand_04,

        Storage_01,
        Storage_02,
        Storage_03,
        Storage_04,

        Sport_01,
        Sport_02,
        Sport_03,
        Sport_04,
        Sport_05,
        Sport_06,
        Sport_07,
        Sport_08,
        Sport_09,
        Platinum,
        Fruit_01,
        Fruit_02,
        Fruit_03,
        Fruit_04,
        Fruit_05,
        Fruit_06,
        Juice_01,
        Juice_02,
        Juice_03,
        Juice_04,
        Juice_05,
        Juice_06,
        Juice_07,
		Juice_08
	}
}
