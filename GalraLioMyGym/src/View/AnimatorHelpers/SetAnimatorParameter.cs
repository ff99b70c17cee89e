/*
 * Writes one configured value to an Animator parameter once, at Start. It uses the Animator
 * assigned in the inspector or, failing that, one on the same object.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers
{
    [AddComponentMenu("Kingdom/View/Animator Helpers/Set Animator Parameter")]
    public class SetAnimatorParameter : MonoBehaviour
    {
        [Tooltip("Use Animator from this object if empty.")]
        public Animator animator = null;
        public string parameterName = string.Empty;
        public AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Float;
        public bool boolOrTriggerValue = false;
        public int integerValue = 0;
        public float floatValue = 0f;
        
        /// <summary>
        /// Hash of parameterName, computed in Start. It is only meaningful after Start has found an
        /// Animator.
        /// </summary>
        private int paramId;
        private void Start()
        {
            if (animator == null) animator = GetComponent<Animator>();
            // With no Animator assigned or on this object, nothing is set and paramId stays 0.
            if (animator != null)
            {
                paramId = Animator.StringToHash(parameterName);
                SetParameter();
            }
        }

        private void SetParameter()
        {
            // The switch dispatches on parameterType, so only the matching value field is used;
            // the other value fields are ignored.
            switch (parameterType)
            {
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(paramId, floatValue);
                    break;
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(paramId, integerValue);
                    break;
                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(paramId, boolOrTriggerValue);
                    break;
                case AnimatorControllerParameterType.Trigger:
                    // For triggers the bool chooses between firing the trigger and clearing a
                    // pending one.
                    if (boolOrTriggerValue) animator.SetTrigger(paramId);
                    else animator.ResetTrigger(paramId);
                    break;
            }
        }
    }
}
