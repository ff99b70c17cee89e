/*
 * A tappable with High priority whose OnTap does nothing and returns false.
 */
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace Galralio.FairyChef.Views.UI
{
    public class TapBlocker : MonoBehaviour, ITappable
    {
        public Priority TapPriority => Priority.High;
        public bool OnTap()
        {
            return false;
        }
    }
}
