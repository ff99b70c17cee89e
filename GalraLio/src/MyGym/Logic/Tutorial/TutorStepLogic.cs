/*
 * A tutorial step that is configured fluently and then run once. The builder methods append
 * delegates to multicast fields: Do adds start actions, DoAtFinish adds finish actions, Subscribe
 * adds subscribe and unsubscribe pairs, Until adds completion conditions, and Delay sets a wait.
 * Start launches DelayedStart on the injected coroutine provider. That coroutine waits one frame
 * plus any delay, subscribes, runs the start actions, and then either completes at once or waits
 * for a condition or event. Complete runs only once. It runs the finish actions, unsubscribes and
 * raises onCompletedCallback. Destroy only unsubscribes and marks the step done.
 */
using System;
using System.Collections;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using GalraLio.Utils;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Common.Presenters;
using GalraLio.MyGym.Logic.Commands;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial
{
	/// <summary>
	/// Every builder method returns this, so calls can be chained; the configuration must be built
	/// before DelayedStart reaches its start actions.
	/// </summary>
	public class TutorStepLogic
	{
		/// <summary>
		/// Raised once per completion, from Complete, with the cancelAllSteps flag that Complete
		/// received.
		/// </summary>
		public readonly OnCompleteCallback onCompletedCallback = new OnCompleteCallback();
		
		/// <summary>
		/// Multicast delegates; += in the builders means they run in registration order.
		/// </summary>
		private Action subscribeActions;
		private Action unsubscribeActions;
		private Action startActions;

		/// <summary>
		/// Conditions are chained with AND by Until(Func&lt;bool&gt;); null means there are no
		/// polled conditions.
		/// </summary>
		private Func<bool> untilFuncs;
		private Action completeActions;
		
		private float startDelay;
		
		/// <summary>
		/// Set by the UnityEvent overloads of Until, so DelayedStart waits for the event instead of
		/// completing immediately.
		/// </summary>
		private bool hasUntilEvents;
		/// <summary>
		/// Guards Complete and Destroy against running twice; DelayedStart also checks it after
		/// each wait and after each start action.
		/// </summary>
		private bool complete;
		private bool subscribed;
		
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		[Inject] public LogicTutorial Logic { get; set; }
		
		public PresentationTutorial Presenter => Logic.Presenter;

		/// <summary>
		/// Resets complete, so a step can start again after finishing; the delegates registered
		/// earlier are kept.
		/// </summary>
		public virtual void Start()
		{
			complete = false;
			Coroutiner.StartCoroutine(DelayedStart());
		}

		/// <summary>
		/// Ends the step without running finish actions or raising the callback. TrySubscribe
		/// followed by TryUnsubscribe guarantees the unsubscribe actions run; if the step had not
		/// subscribed yet, the subscribe actions run first. Setting complete makes a pending
		/// DelayedStart exit.
		/// </summary>
		public void Destroy()
		{
			if (!complete)
			{
				TrySubscribe();
				TryUnsubscribe();
				complete = true;
			}
		}
		
		private IEnumerator DelayedStart()
		{
			// Waits one frame before anything runs.
			yield return null;

			if (startDelay > 0f)
			{
				yield return new WaitForSeconds(startDelay);
			}

			// The step may have been completed or destroyed during the wait.
			if (complete)
				yield break;
			
			TrySubscribe();

			if (startActions != null)
			{
				// Each start action is invoked separately rather than through the multicast call.
				// That way, an action that completes the step, such as one from BreakAtStartIf,
				// stops the actions registered after it.
				foreach (Delegate d in startActions.GetInvocationList())
				{
					var action = (Action)d;
					action();

					if (complete) //actions can cancel step 
						break;
				}
			}

			if (!complete)
			{
				// With no event and no condition, the step completes right after its start actions
				// run.
				if (!hasUntilEvents && untilFuncs == null)
				{
					Complete(false);
				}

				if (untilFuncs != null  && !complete)
				{
					// Polled every frame. It also exits when an Until event or Destroy sets
					// complete; the Complete call that follows is then a no-op.
					yield return new WaitUntil(() =>
					{
						return complete || untilFuncs();
					});
					Complete(false);
				}
			}
			
		}
		
		private void TrySubscribe()
		{
			if (!subscribed && subscribeActions != null)
			{
				subscribeActions();
				subscribed = true;
			}
		}

		private void TryUnsubscribe()
		{
			if (subscribed)
			{
				if (unsubscribeActions != null)
					unsubscribeActions();

				subscribed = false;
			}
		}
		
		/// <summary>
		/// complete is set before the finish actions run, so a Complete call made from inside those
		/// actions is ignored. Unsubscribing happens before the callback fires.
		/// </summary>
		public virtual void Complete(bool cancelAllSteps)
		{
			if (!complete)
			{
				complete = true;
				
				if (completeActions != null)
					completeActions();

				TryUnsubscribe();
				onCompletedCallback.Invoke(cancelAllSteps);
			}
		}

		#region Step functions

		#region Pointer

		/// <summary>
		/// The arrow is keyed by this step, so HideArrow at finish removes only the arrow this step
		/// showed.
		/// </summary>
		public TutorStepLogic ShowOverheadArrowAt(
			Func<IWorldPositionProvider> worldPositionProviderGetter,
			Vector3 screenPositionShift = default(Vector3),
			Vector3 rotationEuler = default(Vector3))
		{
			Do(() => { Presenter.ShowArrow(this, worldPositionProviderGetter, screenPositionShift, rotationEuler); });
			DoAtFinish(() => { Presenter.HideArrow(this); });
			return this;
		}

		public TutorStepLogic ShowOverheadArrowAt(
			Func<Transform> transformGetter,
			Vector3 screenPositionShift = default(Vector3),
			Vector3 rotationEuler = default(Vector3))
		{
			Do(() => { Presenter.ShowArrow(this, transformGetter, screenPositionShift, rotationEuler); });
			DoAtFinish(() => { Presenter.HideArrow(this); });
			return this;
		}

		#endregion


		#region Action

		/// <summary>
		/// The listener is added as a start action, so it only fires after the delay. The empty
		/// subscribe action is needed: without it subscribeActions stays null, subscribed never
		/// becomes true, and TryUnsubscribe would never remove the listener.
		/// </summary>
		public TutorStepLogic Until(UnityEvent finishOnEvent)
		{
			hasUntilEvents = true;

			UnityAction action = () => { Complete(false); };
			Do(() => finishOnEvent.AddListener(action));
			Subscribe(() => { }, () => finishOnEvent.RemoveListener(action));
			return this;
		}

		public TutorStepLogic Until<T>(UnityEvent<T> finishOnEvent)
		{
			hasUntilEvents = true;

			UnityAction<T> action = (_) => { Complete(false); };
			Do(() => finishOnEvent.AddListener(action));
			Subscribe(() => { }, () => finishOnEvent.RemoveListener(action));
			return this;
		}

		/// <summary>
		/// Example: Until(a).Until(b) completes only when a() and b() are both true; a is evaluated
		/// first and short-circuits.
		/// </summary>
		public TutorStepLogic Until(Func<bool> condition)
		{
			if (untilFuncs == null)
			{
				untilFuncs = () => condition();
			}
			else
			{
				var previous = untilFuncs;
				untilFuncs = () => previous() && condition();
			}
			return this;
		}

		public TutorStepLogic Do(Action action)
		{
			startActions += action;
			return this;
		}

		public TutorStepLogic DoAtFinish(Action action)
		{
			completeActions += action;
			return this;
		}

		public TutorStepLogic Subscribe(Action subscribeAction, Action unsubscribeAction)
		{
			subscribeActions += subscribeAction;
			unsubscribeActions += unsubscribeAction;
			return this;
		}

		/// <summary>
		/// Overwrites the earlier value, so the last call wins; zero or a negative value skips the
		/// wait.
		/// </summary>
		public TutorStepLogic Delay(float time)
		{
			startDelay = time;
			return this;
		}

		#endregion
		
		#region Text hint

		/// <summary>
		/// Only the message is forwarded, anchored left with no avatar; title, customAvatar and
		/// useModalBackground do not affect the result.
		/// </summary>
		public TutorStepLogic ShowTutorialMessage(
			string title,
			string message,
			Sprite customAvatar = null,
			bool useModalBackground = true)
		{
			ShowTutorialMessage(message, true, null);
			return this;
		}

		public TutorStepLogic ShowTutorialMessage(string message, bool anchoredAtLeftSide = true, Sprite customAvatar = null)
		{
			Do(() => Presenter.ShowTextHintMessage(message, anchoredAtLeftSide, customAvatar));
			DoAtFinish(() => Presenter.gui.tutorialMsg.HideTextHint());

			return this;
		}

		#endregion

		#region Camera
		
		/// <summary>
		/// A null transform from the getter skips focusing; the camera lock, if requested, is still
		/// registered.
		/// </summary>
		public TutorStepLogic FocusCamera(Func<Transform> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null)
		{
			Do(() =>
			{
				var targetTransform = targetGetter();
				
				if (targetTransform == null)
					return;
				
				Vector3 target = targetTransform.position;
				
				View.CameraHelpers.CameraController.instance.FocusCameraOnWorldPosition(target, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}

		public TutorStepLogic FocusCamera(Vector3 target, bool lockCameraForStep = false, Action<bool> onComplete_ = null)
		{
			Do(() =>
			{
				View.CameraHelpers.CameraController.instance.FocusCameraOnWorldPosition(target, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}
		
		public TutorStepLogic FocusCamera(Func<IWorldPositionProvider> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null)
		{
			Do(() =>
			{
				Vector3 target = targetGetter().GetWorldPosition();
				
				View.CameraHelpers.CameraController.instance.FocusCameraOnWorldPosition(target, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}
		
		/// <summary>
		/// Only x and z of the target are passed to AutoMoveTo.
		/// </summary>
		public TutorStepLogic MoveCamera(Func<Transform> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null)
		{
			Do(() =>
			{
				var targetTransform = targetGetter();
				
				if (targetTransform == null)
					return;
				
				Vector3 target = targetTransform.position;
				View.CameraHelpers.CameraController.instance.AutoMoveTo(target.x, target.z, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}

		/// <summary>
		/// With use3D, the point is first carried along the main camera's forward direction onto
		/// the y=0 plane.
		/// </summary>
		public TutorStepLogic MoveCamera(
			Vector3 target, 
			bool lockCameraForStep = false, 
			Action<bool> onComplete_ = null, 
			bool use3D = false)
		{
			Do(() =>
			{
				if (use3D)
					target = ProjectToGround(target);
				View.CameraHelpers.CameraController.instance.AutoMoveTo(target.x, target.z, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}

		/// <summary>
		/// A null getter registers no move, but lockCameraForStep still adds the lock.
		/// </summary>
		public TutorStepLogic MoveCamera(Func<Vector3> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null, bool use3D = false)
		{
			if (targetGetter != null)
			{
				Do(() =>
				{
					var target = targetGetter();
					if (use3D)
						target = ProjectToGround(target);
					View.CameraHelpers.CameraController.instance.AutoMoveTo(target.x, target.z, onComplete_);
				});	
			}

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}

		public TutorStepLogic MoveCamera(
			Func<IWorldPositionProvider> targetGetter, 
			bool lockCameraForStep = false, 
			Action<bool> onComplete_ = null,
			bool use3D = false)
		{
			Do(() =>
			{
				var target = targetGetter().GetWorldPosition();
				if (use3D)
					target = ProjectToGround(target);
				View.CameraHelpers.CameraController.instance.AutoMoveTo(target.x, target.z, onComplete_);
			});

			if (lockCameraForStep)
				LockCameraForStep();

			return this;
		}

		/// <summary>
		/// oldAngle is shared by both closures and captured when the start action runs; the finish
		/// action rotates back to it.
		/// </summary>
		public TutorStepLogic RotateCamera(Func<float> angleGetter, bool rotateBackWhenFinish = true)
		{
			var oldAngle = 0f;
			
			Do(() =>
			{
				oldAngle = View.CameraHelpers.CameraController.instance.cameraRotation.rotationAngle;
				View.CameraHelpers.CameraController.instance.AutoRotateTo(angleGetter());
			});

			if(rotateBackWhenFinish)
				DoAtFinish(() => { View.CameraHelpers.CameraController.instance.AutoRotateTo(oldAngle); });

			return this;
		}

		/// <summary>
		/// Same pattern as RotateCamera: the zoom level read at start is restored at finish.
		/// </summary>
		public TutorStepLogic ZoomCamera(Func<float> zoomGetter, bool zoomBackWhenFinish = true)
		{
			var oldZoom = 0f;
			
			Do(
				() =>
				{
					oldZoom = View.CameraHelpers.CameraController.instance.CurrentZoomValue;
					View.CameraHelpers.CameraController.instance.AutoZoomTo(zoomGetter());
				});

			if (zoomBackWhenFinish)
				DoAtFinish(() => { View.CameraHelpers.CameraController.instance.AutoZoomTo(oldZoom); });

			return this;
		}

		public TutorStepLogic LockCameraForStep()
		{
			Do(() => { Presenter.LockCamera(true); });
			DoAtFinish(() => { Presenter.LockCamera(false); });
			return this;
		}

		#endregion

		#region Misc

		/// <summary>
		/// The name is ignored; the method only returns this.
		/// </summary>
		public TutorStepLogic DebugName(string name)
		{
			return this;
		}

		/// <summary>
		/// The check runs in registration order with the other start actions. When the condition
		/// holds, the step completes and later start actions are skipped; cancelAllSteps is passed
		/// on to the callback.
		/// </summary>
		public TutorStepLogic BreakAtStartIf(Func<bool> condition, bool cancelAllSteps = false)
		{
			Do(() =>
			{
				if (condition())
					Complete(cancelAllSteps);
			});
			return this;
		}
		
		public TutorStepLogic ShowRect(
			Func<IWorldPositionProvider> targetGetter, 
			Vector2 rectSize,
			Vector2 rectOffset,
			bool isRectVisible = true)
		{
			Do(() => { Presenter.ShowRectAt(targetGetter(),rectSize, rectOffset, isRectVisible);} );
			DoAtFinish(() => { Presenter.HideRect();} );
		    
			return this;
		}
		
		public TutorStepLogic ShowRect(Func<RectTransform> targetGetter, bool isShadowVisible = true)
		{
			Do(() => { Presenter.ShowRectAt(targetGetter(),Vector2.zero, isShadowVisible);} );
			DoAtFinish(() => { Presenter.HideRect();} );
		    
			return this;
		}

		public TutorStepLogic ShowBlockRect(bool isRectVisible = true)
		{
			Do(() => { Presenter.ShowBlockRect(isRectVisible);} );
			DoAtFinish(() => { Presenter.HideRect();} );
		    
			return this;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Intersects a ray from pos along the main camera's forward direction with the plane y=0.
		/// When Raycast finds no hit, for example with a ray parallel to the plane, pos is returned
		/// unchanged.
		/// </summary>
		private Vector3 ProjectToGround(Vector3 pos)
		{
			var ground = new Plane(Vector3.up, Vector3.zero);
			var ray = new Ray(pos, Camera.main.transform.forward);

			if (ground.Raycast(ray, out float dist))
			{
				return ray.GetPoint(dist);
			}

			return pos;
		}

		#endregion

		#endregion
	}
}
