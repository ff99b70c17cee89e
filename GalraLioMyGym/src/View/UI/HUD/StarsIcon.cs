/*
 * Shows one to three stars for a level and hides the whole icon for zero or below.
 */
namespace GalraLio.MyGym.View.UI.HUD
{
    using Base;
    using UnityEngine;

    [AddComponentMenu("Kingdom/View/UI/HUD/Stars Icon")]
    [DisallowMultipleComponent]
    public class StarsIcon : UIGenericMonoBehaviour
    {
        private bool activeStar1
        {
            set
            {
                genericView.SetActive("Star1", value);
            }
        }
        private bool activestar2
        {
            set
            {
                genericView.SetActive("Star2", value);
            }
        }
        private bool activeStar3
        {
            set
            {
                genericView.SetActive("Star3", value);
            }
        }

        /// <summary>
        /// Each star lights when the level passes its index: level 2 turns Star1 and Star2 on and
        /// Star3 off, 5 lights all three, and 0 or a negative value deactivates the object without
        /// touching the stars.
        /// </summary>
        public int level
        {
            set
            {
                if (value > 0)
                {
                    gameObject.SetActive(true);
                    activeStar1 = value > 0;
                    activestar2 = value > 1;
                    activeStar3 = value > 2;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
