using System;
using DG.Tweening;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public delegate void OnCameraMoveEvent(float moveDistance, bool onDrag);

    public delegate void OnCameraZoomEvent(float zoom);

    /// <summary>
    /// Where a camera move comes from: the player's own touches, which may be forbidden, or an
    /// automatic move of the game.
    /// </summary>
    public enum InputOrigin
    {
        Manual,
        AutoMove,
    }

    /// <summary>
    /// The city camera as the rest of the game drives it: animated moves, centring on a point,
    /// stashing and restoring its transform, zoom limits and what it renders.
    /// </summary>
    public interface IGameCamera
    {
        GameObject gameObject { get; }
        bool enabled { get; set; }
        Camera UiCamera { get; }
        bool mainCameraOn { set; }
        int CameraCullingMask { get; set; }
        float CurrentZoomValue { get; }
        float RotationAngle { get; }
        bool IsAutoMoving { get; }
        Vector3 LookAtPoint { get; }
        event Action onTransformUnstashComplete;
        Sequence Animate(CameraMovement movement, bool forceInterrupt = false);
        void CenterCameraOn(Vector3 point, Action<bool> onComplete = null, bool ignoreOldCallback = false, bool interruptable = false);
        void SetCameraTransform(Transform otherTransform, bool ignoreZoom = false);
        void StashCameraTransformAndMoveTo(Vector3 pos, Vector3 rotEuler, float time, float timeOut);
        void UnstashIfStashed();
        void LimitCameraZoom(float min, float max);
        void ResetZoomLimits();
    }
}
