/*
 * Icon states the Xmas tree can show, starting with none.
 */
namespace GalraLio.MyGym.Addons.Xmas.Tree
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
