/*
 * An empty UIViewList specialized for SportsmenAgencyViewItemBuy items; all list behavior comes
 * from the base class.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyViewListBuy : UIViewList<SportsmenAgencyViewItemBuy>
    {
    }
}
