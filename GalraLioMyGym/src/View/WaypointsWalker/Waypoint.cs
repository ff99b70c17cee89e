/*
 * Describes one target pose for a walking character, together with per-waypoint movement settings.
 * Position and rotation come from the linked Transform when one is set, and otherwise from private
 * values fixed at construction. This lets a waypoint either follow a scene object or stand at a
 * set pose. Both constructors give the same defaults: 90 degrees per second, multiplier 1, Jump
 * mode and no signal.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker
{
    [Serializable]
    /// <summary>
    /// Defines a destination point (position and orientation) in 3d space to be achieved by moving character.
    /// </summary>
    public class Waypoint
    {
		/// <summary>
		/// A kind of movement switching mode for a whole waypoint (coming from the previous).
		/// </summary>
        public enum MovementSwitchMode
        {
            Jump,
            Interpolate,
        }

		/// <summary>Transform associated with the waypoint.</summary>
        public Transform transform;

		/// <summary>If waypoint transform is set, its position will be returned.</summary>
        Vector3 position_; // If right in code.
		/// <summary>
		/// Unity's overloaded != treats a destroyed Transform as null, so a destroyed transform
		/// also falls back to position_.
		/// </summary>
		public Vector3 position => this.transform != null ? this.transform.position : position_;

		/// <summary>If waypoint transform is set, its rotation will be returned.</summary>
        Quaternion rotation_;// If right in code.
		public Quaternion rotation => this.transform != null ? this.transform.rotation : rotation_;

        /// <summary>True: atWaypoint parameter of the state machine will be True on hitting the waypoint.</summary>
        public bool atWaypointSignal;

		/// <summary>Target rotation speed. Angle degrees per second.</summary>
		public float rotationSpeed;

		/// <summary>Target movement speed.</summary>
		public float movementSpeedMultiplier;

		/// <summary>Movement switch mode.</summary>
		public MovementSwitchMode movementSwitchMode;

		/// <summary>
		/// This constructor places the fallback pose at the origin with identity rotation.
		/// </summary>
		public Waypoint()
		{
			this.transform = null;

			this.atWaypointSignal = false;

			this.rotationSpeed = 90f;
			this.movementSpeedMultiplier = 1f;

			this.movementSwitchMode = MovementSwitchMode.Jump;

			this.position_ = Vector3.zero;
			this.rotation_ = Quaternion.identity;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="customPosition">Custom position</param>
		/// <param name="customRotation">Custom rotation</param>
		public Waypoint(Vector3 customPosition, Quaternion customRotation) 
        {
			this.transform = null;

			this.atWaypointSignal = false;

			this.rotationSpeed = 90f;
			this.movementSpeedMultiplier = 1f;

			this.movementSwitchMode = MovementSwitchMode.Jump;

            // position_ and rotation_ are private and lack SerializeField, so Unity does not
            // serialize them; only transform and the public fields persist in the inspector.
            this.position_ = customPosition;
            this.rotation_ = customRotation;
        }

    }

}
