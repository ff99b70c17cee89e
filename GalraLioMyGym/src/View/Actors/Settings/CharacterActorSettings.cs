namespace GalraLio.MyGym.View.Actors.Settings
{
    using UnityEngine;

    /// <summary>
    /// Inspector settings shared by all character actors of a presenter.
    /// </summary>
    [System.Serializable]
    public class CharacterActorSettings
    {
        /// <summary>
        /// Walking speed for each movement mode, indexed by the mode's value.
        /// </summary>
        [Header("Movement settings")]
        public float[] movementSpeeds;
        public float moveStartRotationSpeed;
        public float interactionRotationSpeed;
        public float rotateToCameraSpeed;

        /// <summary>
        /// Hash id (Animator.StringToHash) of the animator parameter that receives the walking
        /// velocity.
        /// </summary>
        [Header("Animation settings")]
        public int velocityAnimatorParameterHashId;

        [Header("Selection settings")]
        public Vector3 selectionPingScale;
        public float selectionPingTime;

        [Header("Portrait settings")]
        public string portraitMaterialPolicyName;
    }
}
