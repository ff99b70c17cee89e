/*
 * Drives a list of LeanTween animations on this object's transform, or on the alpha of its Image
 * or CanvasGroup. Each tween has a matching runtimeInfos entry at the same index that holds its
 * start values and its live LTDescr. Init builds runtimeInfos lazily and records the current state
 * for every tween, and each public method and lifecycle callback calls it first. Running a tween
 * cancels the one already at that index, then DoRunTween takes a quaternion, per-axis Euler, or
 * built-in LeanTween path and sets a completion handler. On disable a tween is either paused or
 * cancelled and reset; on enable it is resumed or auto-run.
 */
using System;
using GalraLio.InspectorHelpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions
{
    [AddComponentMenu("Kingdom/View/Actions/LeanTween Transform")]
    [DisallowMultipleComponent]
    public class LeanTweenTransform : MonoBehaviour
    {
        #region Types
        /// <summary>
        /// Mode with which the target transform will be changed.
        /// </summary>
        public enum Mode
        {
            Move,
            MoveX,
            MoveY,
            MoveZ,
            Rotate,
            RotateX,
            RotateY,
            RotateZ,
            ScaleLocal,
            ScaleLocalX,
            ScaleLocalY,
            ScaleLocalZ,
            MoveLocal,
            MoveLocalX,
            MoveLocalY,
            MoveLocalZ,
            RotateLocal,
            /// <summary>
            /// Both alpha modes read the target alpha from targetTransform.x and ignore y and z.
            /// </summary>
            AlphaUI_Image,
            AlphaUI_CanvasGroup
        }

        /// <summary>
        /// The quaternion modes only have their own path for Rotate and RotateLocal. For any other
        /// mode, and for EulerAnglesClosest, DoRunTween falls through to LeanTween's built-in
        /// helpers.
        /// </summary>
        public enum RotationMode
        {
            EulerAnglesClosest,
            EulerAnglesLongest,
            QuaternionLerp,
            QuaternionSlerp
        }

        [Serializable]
        public struct Tween
        {
            public Mode mode;
            [Tooltip("Quaternion rotations valid only in mode 'Rotate' or 'RotateLocal'")]
            public RotationMode rotationMode;
            /// <summary>
            /// Destination value. Position, scale or Euler degrees, depending on the mode.
            /// Single-axis modes use only the matching component, and the alpha modes use only x.
            /// </summary>
            public Vector3 targetTransform;
            /// <summary>
            /// Every RunTween overload returns without doing anything when this is at or below
            /// Mathf.Epsilon, except the customTime overload, which checks its own argument
            /// instead.
            /// </summary>
            public float time;
            /// <summary>
            /// notUsed leaves LeanTween's default in place; any other value is passed to
            /// setLoopType.
            /// </summary>
            public LeanTweenType loopType;
            public LeanTweenType easeType;
            /// <summary>
            /// Applied only when greater than zero.
            /// </summary>
            public float delay;
            public int repeat;
            /// <summary>
            /// Started from OnEnable only for tweens without pauseOnDisable, and only when no tween
            /// is already live at that index.
            /// </summary>
            public bool autoRun;
            /// <summary>
            /// When set, disabling pauses the live tween and enabling resumes it. When clear,
            /// disabling cancels the tween and resets the transform.
            /// </summary>
            public bool pauseOnDisable;
            /// <summary>
            /// Passed to LeanTween.cancel each time this tween is replaced, cancelled or reset, so
            /// onComplete can fire for a tween that never finished.
            /// </summary>
            public bool callOnCompleteWhenCanceled;
            public UnityEvent onComplete;
        }

        /// <summary>
        /// Per-tween runtime state, kept at the same index as tweens. It is a struct, so every
        /// helper takes it by ref to change the array element in place.
        /// </summary>
        private struct TweenRuntimeInfo
        {
            /// <summary>
            /// Holds a position, Euler angles or local scale, or the alpha in x, depending on the
            /// mode that was active when it was recorded.
            /// </summary>
            public Vector3 originalVector;
            /// <summary>
            /// Only filled and read for Rotate and RotateLocal when a quaternion rotation mode is
            /// set.
            /// </summary>
            public Quaternion originalQuaternion;
            /// <summary>
            /// Reset does nothing until this is true, so it never applies an unrecorded zero
            /// vector.
            /// </summary>
            public bool originalTransformKept;
            /// <summary>
            /// Null while idle. It is cleared on cancel and when the tween genuinely completes.
            /// </summary>
            public LTDescr tween;
            public Action onCompleteRuntime;
        }
        #endregion
        #region Inspector
        [ReorderableList]
        public Tween[] tweens;
        #endregion

        /// <summary>
        /// Stays null until Init runs with at least one tween. It is sized from tweens at that
        /// first call.
        /// </summary>
        private TweenRuntimeInfo[] runtimeInfos;

        #region Unity Event Functions
        /// <summary>
        /// Runs Init before any tween can start, so the recorded original state is the object's
        /// state at load time.
        /// </summary>
        private void Awake()
        {
            Init();
        }

        private void OnDisable()
        {
            Init();
            // Tweens with pauseOnDisable keep their LTDescr and are only paused. The others are
            // cancelled and then reset, and the reset only happens when a tween was actually live.
            for (int i = 0; i < tweens.Length; ++i)
            {
                if (tweens[i].pauseOnDisable)
                {
                    if (runtimeInfos[i].tween != null)
                        LeanTween.pause(runtimeInfos[i].tween.id);
                }
                else
                {
                    if (runtimeInfos[i].tween != null)
                    {
                        // The cancel comes before the reset, so the cancelled tween cannot write
                        // one more frame over the restored values.
                        DoCancelTween(tweens[i].callOnCompleteWhenCanceled, ref runtimeInfos[i]);
                        DoResetToOriginalTransform(ref tweens[i], ref runtimeInfos[i]);
                    }
                }
            }
        }

        private void OnEnable()
        {
            Init();
            // Auto-run tweens start with no runtime callback. Tweens with pauseOnDisable are never
            // auto-started here, only resumed.
            for (int i = 0; i < tweens.Length; ++i)
            {
                if (tweens[i].pauseOnDisable)
                {
                    if (runtimeInfos[i].tween != null)
                        LeanTween.resume(runtimeInfos[i].tween.id);
                }
                else
                {
                    if (runtimeInfos[i].tween == null && tweens[i].autoRun)
                        DoRunTween(i, ref tweens[i], ref runtimeInfos[i], tweens[i].targetTransform, tweens[i].time, null);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Indexes out of range are ignored. Unlike ResetToOriginalTransform, this leaves the
        /// transform wherever the tween stopped.
        /// </summary>
        public void CancelTween(int tweenIndex = 0)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
        }

        /// <summary>
        /// Replaces the recorded original used by ResetToOriginalTransform and OnDisable. For
        /// example, call it after placing the object so that later resets return to the new place.
        /// </summary>
        public void RememberCurrentTransform(int tweenIndex = 0)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length)
                return;

            Init();
            DoRememberCurrentTransform(ref tweens[tweenIndex], ref runtimeInfos[tweenIndex]);
        }

        /// <summary>
        /// Cancels first so the running tween does not overwrite the restored value on its next
        /// update.
        /// </summary>
        public void ResetToOriginalTransform(int tweenIndex = 0)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
            DoResetToOriginalTransform(ref tweens[tweenIndex], ref runtimeInfos[tweenIndex]);
        }

        /// <summary>
        /// Starts from the object's current state toward the configured target over the configured
        /// time. Because the replaced tween is cancelled with callOnCompleteWhenCanceled, its
        /// onComplete may fire just before the new run begins.
        /// </summary>
        public void RunTween(int tweenIndex = 0)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length || tweens[tweenIndex].time <= Mathf.Epsilon)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
            DoRunTween(tweenIndex, ref tweens[tweenIndex], ref runtimeInfos[tweenIndex], tweens[tweenIndex].targetTransform, tweens[tweenIndex].time);
        }

        /// <summary>
        /// Same as the configured run, except that onComplete is called after the inspector
        /// onComplete event once the tween finishes.
        /// </summary>
        public void RunTween(int tweenIndex = 0, Action onComplete = null)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length || tweens[tweenIndex].time <= Mathf.Epsilon)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
            DoRunTween(tweenIndex, ref tweens[tweenIndex], ref runtimeInfos[tweenIndex], tweens[tweenIndex].targetTransform, tweens[tweenIndex].time, onComplete);
        }

        /// <summary>
        /// customTransform replaces the configured target; the configured time still applies and is
        /// still checked against Mathf.Epsilon.
        /// </summary>
        public void RunTween(int tweenIndex, Vector3 customTransform, Action onComplete = null)
        {
            if (tweenIndex < 0 || tweenIndex >= tweens.Length || tweens[tweenIndex].time <= Mathf.Epsilon)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
            DoRunTween(tweenIndex, ref tweens[tweenIndex], ref runtimeInfos[tweenIndex], customTransform, tweens[tweenIndex].time, onComplete);
        }
        
        /// <summary>
        /// Only customTime is checked, so a tween configured with time 0 still runs when customTime
        /// is 0.5.
        /// </summary>
        public void RunTween(int tweenIndex, Vector3 customTransform, float customTime, Action onComplete = null)
        {
            if (customTime <= Mathf.Epsilon || tweenIndex < 0 || tweenIndex >= tweens.Length)
                return;

            Init();
            DoCancelTween(tweens[tweenIndex].callOnCompleteWhenCanceled, ref runtimeInfos[tweenIndex]);
            DoRunTween(tweenIndex, ref tweens[tweenIndex], ref runtimeInfos[tweenIndex], customTransform, customTime, onComplete);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds runtimeInfos once, while it is null, and records every tween's current state.
        /// With an empty tweens array it stays null, and the lifecycle loops never index it.
        /// </summary>
        private void Init()
        {
            if (tweens.Length > 0 && runtimeInfos == null)
            {
                runtimeInfos = new TweenRuntimeInfo[tweens.Length];
                for (int i = 0; i < tweens.Length; ++i)
                {
                    runtimeInfos[i] = new TweenRuntimeInfo();
                    DoRememberCurrentTransform(ref tweens[i], ref runtimeInfos[i]);
                }
            }
        }

        /// <summary>
        /// Records the value that each mode will later restore. World modes read world values and
        /// local modes read local values. RotateX/Y/Z always read world Euler angles.
        /// </summary>
        private void DoRememberCurrentTransform(ref Tween tween, ref TweenRuntimeInfo ri)
        {
            switch (tween.mode)
            {
                case Mode.Move:
                case Mode.MoveX:
                case Mode.MoveY:
                case Mode.MoveZ:
                    ri.originalVector = transform.position;
                    break;

                case Mode.Rotate:
                    // Euler rotation modes store angles and quaternion modes store the rotation
                    // itself, which matches how DoResetToOriginalTransform reads them back.
                    if (tween.rotationMode == RotationMode.EulerAnglesClosest || tween.rotationMode == RotationMode.EulerAnglesLongest)
                        ri.originalVector = transform.rotation.eulerAngles;
                    else
                        ri.originalQuaternion = transform.rotation;
                    break;

                case Mode.RotateX:
                case Mode.RotateY:
                case Mode.RotateZ:
                    ri.originalVector = transform.rotation.eulerAngles;
                    break;

                case Mode.ScaleLocal:
                case Mode.ScaleLocalX:
                case Mode.ScaleLocalY:
                case Mode.ScaleLocalZ:
                    ri.originalVector = transform.localScale;
                    break;

                case Mode.MoveLocal:
                case Mode.MoveLocalX:
                case Mode.MoveLocalY:
                case Mode.MoveLocalZ:
                    ri.originalVector = transform.localPosition;
                    break;

                case Mode.RotateLocal:
                    if (tween.rotationMode == RotationMode.EulerAnglesClosest || tween.rotationMode == RotationMode.EulerAnglesLongest)
                        ri.originalVector = transform.localRotation.eulerAngles;
                    else
                        ri.originalQuaternion = transform.localRotation;
                    break;

                case Mode.AlphaUI_Image:
                    Image image = gameObject.GetComponent<Image>();
                    // If the component is missing, originalVector keeps its old value, yet
                    // originalTransformKept below is still set to true.
                    if (image != null)
                        ri.originalVector = new Vector3(image.color.a, 0, 0);
                    break;

                case Mode.AlphaUI_CanvasGroup:
                    CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
                    if (canvasGroup != null)
                        ri.originalVector = new Vector3(canvasGroup.alpha, 0, 0);
                    break;
            }
            ri.originalTransformKept = true;
        }

        /// <summary>
        /// ri.tween is cleared only after the cancel call. The completion handler set in DoRunTween
        /// fires events only while that slot is non-null, and clearing it keeps later cancels from
        /// reaching a finished LTDescr.
        /// </summary>
        private void DoCancelTween(bool callOnCompleteWhenCanceled, ref TweenRuntimeInfo ri)
        {
            if (ri.tween != null)
            {
                LTDescr tween = ri.tween;
                LeanTween.cancel(tween.id, callOnCompleteWhenCanceled);
                ri.tween = null;
                ri.onCompleteRuntime = null;
            }
        }

        /// <summary>
        /// Single-axis modes restore only their own component and keep the others as they are now.
        /// For example, MoveX with a recorded x of 2 and a current position of (5,3,0) gives
        /// (2,3,0).
        /// </summary>
        private void DoResetToOriginalTransform(ref Tween tween, ref TweenRuntimeInfo ri)
        {
            if (!ri.originalTransformKept)
                return;

            switch (tween.mode)
            {
                case Mode.Move:
                    transform.position = ri.originalVector;
                    break;

                case Mode.MoveX:
                    {
                        Vector3 vec = transform.position;
                        vec.x = ri.originalVector.x;
                        transform.position = vec;
                    }
                    break;

                case Mode.MoveY:
                    {
                        Vector3 vec = transform.position;
                        vec.y = ri.originalVector.y;
                        transform.position = vec;
                    }
                    break;

                case Mode.MoveZ:
                    {
                        Vector3 vec = transform.position;
                        vec.z = ri.originalVector.z;
                        transform.position = vec;
                    }
                    break;

                case Mode.Rotate:
                    if (tween.rotationMode == RotationMode.EulerAnglesClosest || tween.rotationMode == RotationMode.EulerAnglesLongest)
                        transform.rotation = Quaternion.Euler(ri.originalVector);
                    else
                        transform.rotation = ri.originalQuaternion;
                    break;

                case Mode.RotateX:
                    {
                        // Rebuilds the rotation from the current world Euler angles with one angle
                        // replaced, so the other two axes keep their current values.
                        Vector3 vec = transform.rotation.eulerAngles;
                        vec.x = ri.originalVector.x;
                        transform.rotation = Quaternion.Euler(vec);
                    }
                    break;

                case Mode.RotateY:
                    {
                        Vector3 vec = transform.rotation.eulerAngles;
                        vec.y = ri.originalVector.y;
                        transform.rotation = Quaternion.Euler(vec);
                    }
                    break;

                case Mode.RotateZ:
                    {
                        Vector3 vec = transform.rotation.eulerAngles;
                        vec.z = ri.originalVector.z;
                        transform.rotation = Quaternion.Euler(vec);
                    }
                    break;

                case Mode.ScaleLocal:
                    transform.localScale = ri.originalVector;
                    break;

                case Mode.ScaleLocalX:
                    {
                        Vector3 vec = transform.localScale;
                        vec.x = ri.originalVector.x;
                        transform.localScale = vec;
                    }
                    break;

                case Mode.ScaleLocalY:
                    {
                        Vector3 vec = transform.localScale;
                        vec.y = ri.originalVector.y;
                        transform.localScale = vec;
                    }
                    break;

                case Mode.ScaleLocalZ:
                    {
                        Vector3 vec = transform.localScale;
                        vec.z = ri.originalVector.z;
                        transform.localScale = vec;
                    }
                    break;

                case Mode.MoveLocal:
                    transform.localPosition = ri.originalVector;
                    break;

                case Mode.MoveLocalX:
                    {
                        Vector3 vec = transform.localPosition;
                        vec.x = ri.originalVector.x;
                        transform.localPosition = vec;
                    }
                    break;

                case Mode.MoveLocalY:
                    {
                        Vector3 vec = transform.localPosition;
                        vec.y = ri.originalVector.y;
                        transform.localPosition = vec;
                    }
                    break;

                case Mode.MoveLocalZ:
                    {
                        Vector3 vec = transform.localPosition;
                        vec.z = ri.originalVector.z;
                        transform.localPosition = vec;
                    }
                    break;

                case Mode.RotateLocal:
                    if (tween.rotationMode == RotationMode.EulerAnglesClosest || tween.rotationMode == RotationMode.EulerAnglesLongest)
                        transform.localRotation = Quaternion.Euler(ri.originalVector);
                    else
                        transform.localRotation = ri.originalQuaternion;
                    break;

                case Mode.AlphaUI_Image:
                    {
                        // Only the alpha channel is restored; the Image's RGB stays as it is now.
                        Image image = gameObject.GetComponent<Image>();
                        if (image != null)
                        {
                            Color color = image.color;
                            color.a = ri.originalVector.x;
                            image.color = color;
                        }
                    }
                    break;

                case Mode.AlphaUI_CanvasGroup:
                    {
                        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
                        if (canvasGroup != null)
                            canvasGroup.alpha = ri.originalVector.x;
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks one of three paths: a value tween that drives quaternion interpolation, a value
        /// tween that drives per-axis Euler interpolation, or one of LeanTween's built-in helpers.
        /// All paths start from the object's current state, not from the recorded original. The
        /// result is stored in ri.tween, which is null when nothing was created.
        /// </summary>
        private void DoRunTween(int tweenIdx, ref Tween tween, ref TweenRuntimeInfo ri, Vector3 to, float time, Action onComplete = null)
        {
            // Records a start state if Init has not done so yet, so a later reset has something to
            // return to.
            if (!ri.originalTransformKept)
                DoRememberCurrentTransform(ref tween, ref ri);

            LTDescr newTween = null;
            if ((tween.mode == Mode.Rotate || tween.mode == Mode.RotateLocal) && (tween.rotationMode == RotationMode.QuaternionLerp || tween.rotationMode == RotationMode.QuaternionSlerp))
            {
                // The start rotation is captured once, here, and the lambda interpolates from it
                // toward Quaternion.Euler(to).
                Quaternion origRotation = tween.mode == Mode.Rotate ? transform.rotation : transform.localRotation;
                // This path uses the target passed as to.
                Quaternion targetRotationQuaternion = Quaternion.Euler(to);
                // The tween only drives a fraction from 0 to 1; the onUpdate callback applies that
                // fraction to the rotation.
                newTween = LeanTween.value(gameObject, 0f, 1f, time);
                newTween.setOnUpdate((float value) =>
                {
                    // The lambda reads tweens[tweenIdx] rather than the tween parameter, because a
                    // ref parameter cannot be captured in a lambda. The unclamped interpolation
                    // lets an ease that overshoots 1 rotate past the target.
                    Quaternion tweenedRotation = tweens[tweenIdx].rotationMode == RotationMode.QuaternionLerp ?
                        Quaternion.LerpUnclamped(origRotation, targetRotationQuaternion, value) :
                        Quaternion.SlerpUnclamped(origRotation, targetRotationQuaternion, value);
                    if (tweens[tweenIdx].mode == Mode.Rotate) transform.rotation = tweenedRotation;
                    else if (tweens[tweenIdx].mode == Mode.RotateLocal) transform.localRotation = tweenedRotation;
                });
            }
            else if (tween.rotationMode == RotationMode.EulerAnglesLongest &&
                (tween.mode == Mode.Rotate || tween.mode == Mode.RotateLocal ||
                 tween.mode == Mode.RotateX || tween.mode == Mode.RotateY || tween.mode == Mode.RotateZ))
            {
                // RotateX/Y/Z read from world rotation here, matching the world rotation the
                // update writes.
                Vector3 originalVector = tween.mode == Mode.RotateLocal ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
                Vector3 targetTransform = to;
                // As in the quaternion path, a 0 to 1 value tween drives a callback that builds
                // the rotation itself.
                newTween = LeanTween.value(gameObject, 0f, 1f, time);
                newTween.setOnUpdate((float value) =>
                {
                    switch (tweens[tweenIdx].mode)
                    {
                        case Mode.Rotate:
                            {
                                // Mathf.LerpAngle wraps each axis across 360. For example, from
                                // 350 to 10 at 0.5 it gives 360, which is 0, so the rotation moves
                                // 20 degrees rather than 340.
                                Vector3 angles = new Vector3(
                                                 Mathf.LerpAngle(originalVector.x, targetTransform.x, value),
                                                 Mathf.LerpAngle(originalVector.y, targetTransform.y, value),
                                                 Mathf.LerpAngle(originalVector.z, targetTransform.z, value));

                                transform.rotation = Quaternion.Euler(angles);
                            }
                            break;
                        case Mode.RotateLocal:
                            {
                                Vector3 angles = new Vector3(
                                                Mathf.LerpAngle(originalVector.x, targetTransform.x, value),
                                                Mathf.LerpAngle(originalVector.y, targetTransform.y, value),
                                                Mathf.LerpAngle(originalVector.z, targetTransform.z, value));

                                transform.localRotation = Quaternion.Euler(angles);
                            }
                            break;
                        case Mode.RotateX:
                            {
                                // Each frame rebuilds the world rotation from its current Euler
                                // angles and replaces one axis with a plain numeric lerp, wrapped
                                // by % 360. For example, from 10 to 350 at 0.5 this gives 180, so
                                // the rotation moves through 340 degrees.
                                Vector3 eulerAngles = transform.rotation.eulerAngles;
                                eulerAngles.x = Mathf.LerpUnclamped(originalVector.x, targetTransform.x, value) % 360;
                                transform.rotation = Quaternion.Euler(eulerAngles);
                            }
                            break;
                        case Mode.RotateY:
                            {
                                Vector3 eulerAngles = transform.rotation.eulerAngles;
                                eulerAngles.y = Mathf.LerpUnclamped(originalVector.y, targetTransform.y, value) % 360;
                                transform.rotation = Quaternion.Euler(eulerAngles);
                            }
                            break;
                        case Mode.RotateZ:
                            {
                                Vector3 eulerAngles = transform.rotation.eulerAngles;
                                eulerAngles.z = Mathf.LerpUnclamped(originalVector.z, targetTransform.z, value) % 360;
                                transform.rotation = Quaternion.Euler(eulerAngles);
                            }
                            break;
                    }
                });
            }
            else
            {
                // Every mode not handled above ends up here, including EulerAnglesClosest
                // rotations and single-axis rotations set to a quaternion mode.
                switch (tween.mode)
                {
                    case Mode.Move: newTween = LeanTween.move(gameObject, to, time); break;
                    case Mode.MoveX: newTween = LeanTween.moveX(gameObject, to.x, time); break;
                    case Mode.MoveY: newTween = LeanTween.moveY(gameObject, to.y, time); break;
                    case Mode.MoveZ: newTween = LeanTween.moveZ(gameObject, to.z, time); break;

                    case Mode.Rotate: newTween = LeanTween.rotate(gameObject, to, time); break;
                    case Mode.RotateX: newTween = LeanTween.rotateX(gameObject, to.x, time); break;
                    case Mode.RotateY: newTween = LeanTween.rotateY(gameObject, to.y, time); break;
                    case Mode.RotateZ: newTween = LeanTween.rotateZ(gameObject, to.z, time); break;

                    case Mode.ScaleLocal: newTween = LeanTween.scale(gameObject, to, time); break;
                    case Mode.ScaleLocalX: newTween = LeanTween.scaleX(gameObject, to.x, time); break;
                    case Mode.ScaleLocalY: newTween = LeanTween.scaleY(gameObject, to.y, time); break;
                    case Mode.ScaleLocalZ: newTween = LeanTween.scaleZ(gameObject, to.z, time); break;

                    case Mode.MoveLocal: newTween = LeanTween.moveLocal(gameObject, to, time); break;
                    case Mode.MoveLocalX: newTween = LeanTween.moveLocalX(gameObject, to.x, time); break;
                    case Mode.MoveLocalY: newTween = LeanTween.moveLocalY(gameObject, to.y, time); break;
                    case Mode.MoveLocalZ: newTween = LeanTween.moveLocalZ(gameObject, to.z, time); break;

                    case Mode.RotateLocal: newTween = LeanTween.rotateLocal(gameObject, to, time); break;

                    case Mode.AlphaUI_Image:
                        {
                            // If there is no RectTransform, newTween stays null. No tween is
                            // recorded and neither completion callback will ever run.
                            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                            if (rectTransform != null)
                                newTween = LeanTween.alpha(rectTransform, to.x, time);
                        }
                        break;

                    case Mode.AlphaUI_CanvasGroup:
                        {
                            CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
                            if (canvasGroup != null)
                                newTween = LeanTween.alphaCanvas(canvasGroup, to.x, time);
                        }
                        break;
                }
            }

            // Delay, loop, ease and callbacks are applied only to a tween that was created.
            // Otherwise the runtime onComplete is dropped.
            if (newTween != null)
            {
                if (tween.delay > 0.0f)
                    newTween.setDelay(tween.delay);

                // notUsed means the inspector left loop or ease unset, so LeanTween's defaults
                // stay in place.
                if (tween.loopType != LeanTweenType.notUsed)
                    newTween.setLoopType(tween.loopType);

                if (tween.easeType != LeanTweenType.notUsed)
                    newTween.setEase(tween.easeType);

                newTween.setRepeat(tween.repeat)
                        .setOnComplete(() =>
                        {
                        // This can happen for infinitely looping tweens.
                        // We only want to call OnComplete when the tween actually finished.
                        if (runtimeInfos[tweenIdx].tween != null && (runtimeInfos[tweenIdx].tween.loopCount >= 0 || runtimeInfos[tweenIdx].tween.type != TweenAction.CALLBACK))
                            {
                                // The slot is cleared before any events run. A handler that calls
                                // RunTween on this index then starts fresh instead of cancelling
                                // the finishing tween.
                                runtimeInfos[tweenIdx].tween = null;
                                // The runtime callback is copied and cleared first, because the
                                // inspector event may start a new run that stores its own callback
                                // in the same slot.
                                Action onCompRuntime = runtimeInfos[tweenIdx].onCompleteRuntime;
                                runtimeInfos[tweenIdx].onCompleteRuntime = null;
                                if (tweens[tweenIdx].onComplete != null)
                                {
                                    tweens[tweenIdx].onComplete.Invoke();
                                }
                                if (onCompRuntime != null)
                                {
                                    onCompRuntime();
                                }
                            }
                        }).setOnCompleteOnRepeat(false);

                // Stored only for a created tween, after the handler is set, so the handler reads
                // this callback when the tween completes.
                ri.onCompleteRuntime = onComplete;
            }
            ri.tween = newTween;
        }
        #endregion
    }
}
