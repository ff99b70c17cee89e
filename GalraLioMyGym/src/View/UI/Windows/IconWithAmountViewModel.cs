using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Common base that lets currency and resource entries share one bound list of icon and amount.
    /// </summary>
    public abstract class IconWithAmountViewModel
    {
        public abstract Sprite Icon { get; }
        public abstract string Amount { get; }
    }
}
