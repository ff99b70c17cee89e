/*
 * Supplies the shop's generic view list of ShopUltimateViewItem entries and declares a UnityEvent
 * that carries an int.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Shop
{
    public class ShopUltimateViewList : Base.UIViewList<ShopUltimateViewItem>
    {
    }

    //--------------------------------------------------------------------------
    public class UnityEventWithIndexer : UnityEvent<int> {}
}
