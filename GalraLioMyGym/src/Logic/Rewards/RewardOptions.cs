/*
 * Describes how a reward is delivered: where its particle and explosion effects appear, plus the
 * id of its delayed-reward entry. OptionalPosition pairs an Activated flag with a Vector3, and
 * every static member builds a new instance on each access. Empty is the only factory that leaves
 * the position inactive.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards
{
    public class RewardOptions
    {
        public Reward Reward { get; set; }
        /// <summary>
        /// Both defaults are evaluated when the options object is created, so they capture the
        /// mouse position at that moment.
        /// </summary>
        public OptionalPosition Particles { get; set; } = OptionalPosition.MouseScreenPosition;
        public OptionalPosition Explosion { get; set; } = OptionalPosition.MouseWorldPosition;
        
        public string DelayId { get; set; }
    }

    public class OptionalPosition
    {
        /// <summary>
        /// Inactive with a zero position, which the rewarder treats as showing no effect.
        /// </summary>
        public static OptionalPosition Empty => new OptionalPosition();
        
        public static OptionalPosition MouseScreenPosition => new OptionalPosition
        {
            Activated = true,
            Position = Input.mousePosition
        };

        public static OptionalPosition MouseWorldPosition
        {
            get
            {
                // Without a main camera it falls back to the world origin, still activated.
                if (Camera.main == null)
                    return new OptionalPosition
                    {
                        Activated = true,
                        Position = Vector3.zero
                    };

                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The plane has an upward normal through height 0.5, so hits land at y = 0.5.
                var plane = new Plane(Vector3.up, Vector3.up * 0.5f);
                var point = Vector3.zero;
                
                // When the ray misses, for example when it runs parallel to the plane, the point
                // stays at the origin.
                if (plane.Raycast(ray, out var distance))
                {
                    point = ray.GetPoint(distance);
                }

                return new OptionalPosition
                {
                    Activated = true,
                    Position = point
                };
            }
        }

        public static OptionalPosition AtPosition(Vector3 position) => new OptionalPosition
        {
            Activated = true,
            Position = position
        };
        
        /// <summary>
        /// Private, so instances come only from the static members above.
        /// </summary>
        private OptionalPosition() { }

        public bool Activated { get; set; }
        public Vector3 Position { get; set; }
    }
}
