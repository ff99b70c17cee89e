/*
 * A feature-locked window that reports its type as SportClubLocked, creating a new instance on
 * each read.
 */
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SportClubLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type
        {
            get { return new SportClubLocked(); }
        }
    }
}
