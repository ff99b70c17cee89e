/*
 * Inspector attribute that stores fixed min and max bounds for a range field such as a Vector2.
 */
using UnityEngine;

namespace InspectorHelpers {
	[System.Serializable]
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
