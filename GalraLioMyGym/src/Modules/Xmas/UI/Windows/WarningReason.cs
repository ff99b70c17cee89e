/*
 * Gift warning reasons: too early to unpack, already given to this friend, all unpacked.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public enum WarningReason
    {
        NotYetTimeToUnpack,
        AlreadyGivenToThisFriend,
        EverythingIsUnpacked,
    }
}
