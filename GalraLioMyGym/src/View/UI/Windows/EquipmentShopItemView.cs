/*
 * Declares a component that has no fields or behaviour of its own.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class EquipmentShopItemView : MonoBehaviour
    {
    }
}
