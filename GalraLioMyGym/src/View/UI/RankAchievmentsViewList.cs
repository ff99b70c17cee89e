/*
 * A list view of RankAchievmentsViewListItem entries that uses its own transform as the parent for
 * its items.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    public class RankAchievmentsViewList : UIViewList<RankAchievmentsViewListItem>
    {

        void Awake()
        {
            itemsRoot = gameObject.transform;
        }
    }
}
