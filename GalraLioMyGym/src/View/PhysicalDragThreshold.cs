/*
 * Raises the EventSystem's pixel drag threshold to match a physical distance, so a drag starts
 * after about the same finger travel on any screen density. Start falls back to an EventSystem on
 * this object and then converts centimeters to pixels once. The threshold is never lowered below
 * its existing value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View
{
	/// <summary>
	/// Sets EventSystem's pixel drag threshold to physical one (in centimeters).
	/// </summary>
	[AddComponentMenu("Kingdom/View/Physical Drag Threshold")]
	[DisallowMultipleComponent]
	public class PhysicalDragThreshold : MonoBehaviour
	{
		#region Inspector variables

		[SerializeField]
		private EventSystem eventSystem = null;

		[SerializeField]
		private float dragThresholdCM = 0.5f; // in centimeters, default (very finger size).

		#endregion

		#region Constants

		/// <summary>
		/// Cm to inch ratio.
		/// </summary>
		private static readonly float inchToCm = 2.54f;

		#endregion

		#region Methods

		// Use this for initialization
		void Start()
		{
			// If no EventSystem is found here either, SetDragThreshold does nothing.
			if (eventSystem == null) { eventSystem = GetComponent<EventSystem>(); }
			SetDragThreshold();
		}

        void SetDragThreshold()
        {
            if (eventSystem != null)
            {
                // Example: 0.5 cm at 326 dpi gives 0.5 * 326 / 2.54 ≈ 64.2, truncated to 64 px. If
                // Screen.dpi reports 0, the result is 0 and the existing threshold is kept.
                eventSystem.pixelDragThreshold = Mathf.Max(
                    eventSystem.pixelDragThreshold,
                    (int)(dragThresholdCM * Screen.dpi / inchToCm));
            }
        }

		#endregion
	}

}
