/*
 * Bank badge kinds: none, best or popular, with None as zero.
 */
namespace GalraLio.MyGym.Data
{
	public enum BankBadgeType
	{
		None,
		Best,
		Popular
	}
}
