/*
 * List view typed to the sportsmen agency buy items; all behaviour comes from UIViewList.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyViewListBuy : UIViewList<SportsmenAgencyViewItemBuy>
    {
    }
}
