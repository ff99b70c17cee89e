/*
 * An inspector attribute holding a fixed min and max float range, set once in its constructor.
 */
using System;
using UnityEngine;

namespace InspectorHelpers
{
    [Serializable]
    public class MinMaxSliderAttribute : PropertyAttribute
    {
        public readonly float max;
        public readonly float min;

        public MinMaxSliderAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
