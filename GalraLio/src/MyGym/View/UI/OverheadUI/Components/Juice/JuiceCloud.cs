/*
 * Registers itself in a static instance field on Awake, so the most recently woken JuiceCloud can
 * be reached globally.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components.Juice
{
    public class JuiceCloud : MonoBehaviour
    {
        public static JuiceCloud instance;

        private void Awake()
        {
            instance = this;
        }
    }
}
