/*
 * Shows or hides a target object once, at Awake or Start and optionally after a delay, depending
 * on whether the touch count lies in a range or a chosen mouse button is held. Awake and Start
 * each either call PerformActivation at once or schedule it through Invoke. PerformActivation
 * reads Input only at that moment, so it takes a single snapshot rather than polling. If both
 * flags are set, the check runs twice.
 */
using UnityEngine;

namespace GalraLio.MyGym.View
{
	[AddComponentMenu("Kingdom/View/Actions/Activate If Touching")]
	/// <summary>
	/// Activate target object based on touch inputs (number of touches and state).
	/// </summary>
	public class ActivateIfTouching : MonoBehaviour
	{


		#region Inspector variables

		/// <summary>Game object activate or deactivate.</summary>
		[SerializeField]
		protected GameObject objectToActivate;

		/// <summary>True: - check state and activate when <![CDATA[Awake()]]> invoked.</summary>
		[Tooltip("True: - check state and activate when Awake() invoked.")]
		[SerializeField]
		protected bool activateOnAwake;

		/// <summary>True: check state and activate when <![CDATA[Start()]]> invoked.</summary>
		[Tooltip("True: check state and activate when Start() invoked.")]
		[SerializeField]
		protected bool activateOnStart;

		/// <summary>True: deactivate instead.</summary>
		[Tooltip("True: deactivate instead.")]
		[SerializeField]
		protected bool invert;

		/// <summary>True: also deactivate, if conditions not met. False: do not touch state.</summary>
		[Tooltip("True: also deactivate, if conditions not met. False: do not touch state.")]
		[SerializeField]
		protected bool deactivateToo;

		/// <summary>Check with a specified delay amount.</summary>
		[Tooltip("Check with a specified delay amount.")]
		[SerializeField]
		protected float delayCheck = 0f;

		/// <summary>Minimal number of touches to activate.</summary>
		[SerializeField]
		protected int touchesMin = 1;

		/// <summary>Maximum number of touches to activate.</summary>
		[SerializeField]
		protected int touchesMax = 10;

		/// <summary>Mouse button number to check (-1: do not check mouse).</summary>
		[Tooltip("Mouse button number to check (-1: do not check mouse).")]
		[SerializeField]
		protected int mouseActivationButton = -1;


        #endregion


        #region MonoBehaviour methods

		/// <summary>
		/// Unity's Awake() method.
		/// See http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.Awake.html
		/// </summary>
		private void Awake()
        {
            // PerformActivation uses objectToActivate without a null check, so this guard is what
            // keeps a missing target from throwing.
            if (objectToActivate != null && activateOnAwake)
            {
				if (delayCheck > 0f) {
                    // Invoke looks the method up by its string name, so renaming PerformActivation
                    // would break this call without a compile error.
                    base.Invoke("PerformActivation", delayCheck);
				} else {
					PerformActivation();
				}
			}
		}



		/// <summary>
		/// Unity's Start() method.
		/// See http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.Start.html
		/// </summary>
		private void Start()
        {
            if (objectToActivate != null && activateOnStart)
            {
				if (delayCheck > 0f) {
                    base.Invoke("PerformActivation", delayCheck);
				} else {
					PerformActivation();
                }
            }
		}
		#endregion

		private void PerformActivation()
		{
            // Either test is enough. With touchesMin 1 and touchesMax 10, zero touches fails and
            // three touches pass; a mouseActivationButton of -1 skips the mouse test entirely.
            bool newState =
                (Input.touchCount >= touchesMin && Input.touchCount <= touchesMax) ||
				(mouseActivationButton >= 0 && Input.mousePresent && Input.GetMouseButton(mouseActivationButton));
			// XOR with invert flips the result: true ^ true gives false and false ^ true gives
			// true.
			newState ^= invert;
			if (newState) {
				objectToActivate.SetActive(true);
			} else if (deactivateToo) {
				objectToActivate.SetActive(false);
			}
		}
	}
}
