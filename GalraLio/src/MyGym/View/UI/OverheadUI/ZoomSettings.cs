using System;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
    /// <summary>
    /// A data class that defines the zoom behavior of the overhead UI component
    /// </summary>
    [Serializable]
    public class ZoomSettings
    {
        /// <summary>
        /// Camera distance threshold for turning off the component
        /// </summary>
        public float threshold;

        /// <summary>
        /// The turn on threshold is computed by subtracting the turn off threshold (<see cref="threshold"/>)
        /// </summary>
        public float thresholdGap;

        /// <summary>
        /// The minimal scale of the component will not go below this value
        /// </summary>
        public float minScale = 0.1f;
    }
}
