/*
 * Three reasons for which a Xmas warning window can be shown.
 */
namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
	public enum WarningReason
	{
		NotYetTimeToUnpack,
		AlreadyGivenToThisFriend,
		EverythingIsUnpacked
	}
}
