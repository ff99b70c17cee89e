/*
 * Describes one animated camera change, any mix of target position, yaw and zoom, and plays it as
 * a DOTween sequence. All its tweens start at time 0 and share one duration. Each tween pushes
 * values through the controller's setters with InputOrigin.AutoMove, so they bypass the
 * manual-input and interruption checks. Completed is set either by the sequence finishing, which
 * reports true, or by Interrupt, which may report false.
 */
using System;
using GalraLio.Utils;
using DG.Tweening;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class CameraMovement
    {
        public Vector3? Position { get; set; }
        public float? Rotation { get; set; }
        public float? Zoom { get; set; }

        public Action<bool> OnComplete { get; set; }

        public bool IgnoreOldCallback { get; set; }
        public bool Interruptable { get; set; }

        /// <summary>
        /// can be left unset if position property is set
        /// </summary>
        public float? Duration { get; set; }

        public float SpeedUnitsPerSecond { get; set; } = 5f;

        public float MaxDuration { get; set; } = 1f;

        public bool Completed { get; private set; }
        public bool CanBeInterrupted => Interruptable || Completed;

        private Sequence sequence;
        private CameraController camera;

        public Sequence PerformOn(CameraController camera)
        {
            this.camera = camera;

            sequence = DOTween.Sequence();
            float duration = CalculateDuration();

            if (Position != null)
            {
                var pos = camera.PositionDelta;

                // goal is the PositionDelta that puts the pivot on Position. For example, a pivot
                // at (2,0,0) with delta (1,0,0) and target (5,0,0) gives goal (4,0,0).
                var goal = Position.Value - camera.LookAtPoint + pos;
                sequence.Insert(0, DOVirtual.Float(0, 1, duration, value => camera.TryUpdatePositionDelta(Vector3.Lerp(pos, goal, value), InputOrigin.AutoMove)));
            }

            if (Rotation != null)
            {
                float currentRotation = camera.RotationAngle.NormalizedAngle();
                // Ends at the nearest equivalent of the target. For example, going from 350 to 10
                // tweens 350→370 (+20), and each value is renormalized before RotateTo.
                float rotation = currentRotation + Mathf.DeltaAngle(currentRotation, Rotation.Value.NormalizedAngle());
                sequence.Insert(0, DOVirtual.Float(currentRotation, rotation, duration, value => camera.RotateTo(value.NormalizedAngle(), InputOrigin.AutoMove)));
            }

            if (Zoom != null)
            {
                float currentZoom = camera.CurrentZoomValue;
                float zoom = Mathf.Clamp01(Zoom.Value);
                sequence.Insert(0, DOVirtual.Float(currentZoom, zoom, duration, value => camera.TryUpdateZoom(value, InputOrigin.AutoMove)));
            }

            sequence.Play();
            sequence.OnComplete(() =>
            {
                Completed = true;
                OnComplete?.Invoke(true);
            });

            return sequence;
        }

        /// <summary>
        /// Marks the move done and kills the sequence without completing it, so its
        /// OnComplete(true) never runs. The caller's callback gets false unless that is suppressed.
        /// </summary>
        public void Interrupt(bool ignoreOldCallback)
        {
            Completed = true;

            if (!ignoreOldCallback)
                OnComplete?.Invoke(false);

            sequence?.Kill(complete: false);
        }

        /// <summary>
        /// Needs camera, so it runs only inside PerformOn. With Position set, duration is distance
        /// / speed capped at MaxDuration; 3 units at 5 per second gives 0.6 s, raised to at least
        /// 0.5 s when rotation or zoom also animate. Position alone falls through to Duration or
        /// 0.5 s.
        /// </summary>
        private float CalculateDuration()
        {
            if (Position != null)
            {
                float distanceToTravel = (Position.Value - camera.LookAtPoint).magnitude;
                float estimatedDuration = Mathf.Clamp(distanceToTravel / SpeedUnitsPerSecond, 0f, MaxDuration);

                if (Rotation != null || Zoom != null)
                    return Mathf.Max(estimatedDuration, 0.5f);
            }

            if (Duration != null)
                return Duration.Value;

            return 0.5f;
        }
    }
}
