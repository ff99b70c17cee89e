/*
 * Exposes two stat icons found by name under the grid, reachable by property, indexer or index
 * lookup.
 */
namespace GalraLio.MyGym.View.UI.HUD
{
    using Base;
    using UnityEngine;

    [AddComponentMenu("Kingdom/View/UI/HUD/Stats Grid")]
    [DisallowMultipleComponent]
    public class StatsGrid : UIGenericMonoBehaviour
    {
        /// <summary>
        /// The icon is looked up on every read instead of being cached.
        /// </summary>
        public StatIcon statIcon1
        {
            get
            {
                return genericView.GetComponent<StatIcon>("Stat1");
            }
        }
        public StatIcon statIcon2
        {
            get
            {
                return genericView.GetComponent<StatIcon>("Stat2");
            }
        }

        public StatIcon this[int index]
        {
            get
            {
                return GetIcon(index);
            }
        }

        /// <summary>
        /// Maps 0 to Stat1 and 1 to Stat2; any other index, negative ones included, returns null
        /// instead of throwing.
        /// </summary>
        public StatIcon GetIcon(int idx)
        {
            switch (idx)
            {
                case 0:
                    return statIcon1;
                case 1:
                    return statIcon2;
            }
            return null;
        }
    }
}
