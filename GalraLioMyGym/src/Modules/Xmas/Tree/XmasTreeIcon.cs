/*
 * Icons the Christmas tree can show: none, simple, timer, gift states and giving states.
 */
namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public enum XmasTreeIcon
    {
        NoIcon,
        Simple,
        WithTimer,
        GiftsReadyToBeCollected,
        GiftsReadyToBeUnpacked,
        CanGiveGift,
        CanNotGiveGift
    }
}
