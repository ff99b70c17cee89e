/*
 * Sets objectToActivate active in Awake and/or Start, optionally after delayCheck seconds, when
 * the touch count lies within touchesMin..touchesMax or the chosen mouse button is held. invert
 * flips that outcome. deactivateToo turns a failed check into deactivation; without it, a failed
 * check leaves the object as it is.
 */
using UnityEngine;

namespace GalraLio.MyGym.View
{
    [AddComponentMenu("Kingdom/View/Actions/Activate If Touching")]
    public class ActivateIfTouching : MonoBehaviour
    {
        [SerializeField] protected GameObject objectToActivate;
        [Tooltip("True: - check state and activate when Awake() invoked.")]
        [SerializeField] protected bool activateOnAwake;
        [Tooltip("True: check state and activate when Start() invoked.")]
        [SerializeField] protected bool activateOnStart;
        [Tooltip("Check with a specified delay amount.")]
        [SerializeField] protected float delayCheck;
        [Tooltip("True: deactivate instead.")]
        [SerializeField] protected bool invert;
        [Tooltip("True: also deactivate, if conditions not met. False: do not touch state.")]
        [SerializeField] protected bool deactivateToo;
        [SerializeField] protected int touchesMin = 1;
        [SerializeField] protected int touchesMax = 10;
        [Tooltip("Mouse button number to check (-1: do not check mouse).")]
        [SerializeField] protected int mouseActivationButton = -1;
        
        #region MonoBehaviour methods
        
        private void Awake()
        {
            if (objectToActivate != null && activateOnAwake) {
                if (delayCheck > 0.0f) {
                    // Invoke finds the method by its name string, so PerformActivation must keep
                    // that exact name.
                    Invoke("PerformActivation", delayCheck);
                } else {
                    PerformActivation();
                }
            }
        }

        private void Start()
        {
            // With both activateOnAwake and activateOnStart set, the check runs twice.
            if (objectToActivate != null && activateOnStart) {
                if (delayCheck > 0.0f) {
                    Invoke("PerformActivation", delayCheck);
                } else {
                    PerformActivation();
                }
            }
        }
        
        #endregion

        private void PerformActivation()
        {
            // Both bounds are inclusive; e.g. with the defaults 1..10, zero touches fail unless
            // mouseActivationButton is 0 or more and that button is held.
            bool finalResult = (Input.touchCount >= touchesMin && Input.touchCount <= touchesMax) ||
                (mouseActivationButton >= 0 && Input.mousePresent && Input.GetMouseButton(mouseActivationButton));
            finalResult = (finalResult != invert);
            
            if (finalResult) {
                objectToActivate.SetActive(true);
            } else if (deactivateToo) {
                objectToActivate.SetActive(false);
            }
        }
    }
}
