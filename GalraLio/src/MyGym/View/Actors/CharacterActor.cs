/*
 * Runs one character in a room. Init places the character, fetches its components and customizes
 * its body; after that, requests to move, emote, look at a point or use equipment become coroutine
 * jobs on a JobsQueue, and each job does its work one frame after it starts. A
 * NavigationController does the walking, and its update and completion events come back through
 * NotifyPositionUpdate and ReportMovementCompleteResult, which raise the position event and answer
 * the pending movement callback. Update re-resolves dynamic destinations on a timer. The shared
 * runningExercise flag makes several jobs and StopMovement do nothing while the character is on
 * equipment, and Init must run before anything that uses the fetched components.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.AnimatorHelpers;
using GalraLio.MyGym.View.NavigationHelpers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actors
{
	public abstract class CharacterActor : Actor<int>, ICharacterActor, IActor<int>
	{
        /// <summary>
        /// With blending on, Auto is returned whatever the mode, because Update then feeds the
        /// agent's velocity into the animator. Without blending each mode maps to its own clip, and
        /// any other mode also falls back to Auto.
        /// </summary>
        private static AnimationWalking GetWalkingAnimation(MovementMode mode, bool blendAnimations)
		{
			if (blendAnimations)
			{
				return AnimationWalking.Auto;
			}
			switch (mode)
			{
			case MovementMode.Walking:
				return AnimationWalking.Walking;
			case MovementMode.WalkingFast:
				return AnimationWalking.WalkingFast;
			case MovementMode.Running:
				return AnimationWalking.Running;
			default:
				return AnimationWalking.Auto;
			}
		}

		/// <summary>
		/// Raised by NotifyPositionUpdate with the actor id, the rounded room coordinates and the
		/// local yaw in degrees.
		/// </summary>
		public event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

		public IPersonInfo personInfo { get; private set; }

        /// <summary>
        /// With no agent this is -1, which has every bit set and so matches all navigation areas.
        /// </summary>
        public int navigationAreaMask
        {
            get
            {
                return navMeshAgent != null ? navMeshAgent.areaMask : -1;
            }
        }

        public float navigationAgentRadius
        {
            get
            {
                return navMeshAgent != null ? navMeshAgent.radius : 0f;
            }
        }

        Vector3 IPersonView.Position => transform.position;

        float IPersonView.NavigationAgentRadius => navigationAgentRadius;

        int IPersonView.NavigationAreaMask => navigationAreaMask;

        /// <summary>
        /// The coordinate mapper gives a position local to the room, and the room object's
        /// transform turns it into world space, so the result follows wherever the room is placed.
        /// </summary>
        Vector3 IPersonView.ConvertRoomCoordinatesToWorldPoint(GalraLio.MyGym.Rooms.RoomCoordinates coordinates)
        {
            return roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(coordinates));
        }

        /// <summary>
        /// A plain cast: if the base class holds a provider of another type, this throws
        /// InvalidCastException.
        /// </summary>
        protected ICharacterActorSharedDataProvider sharedDataProvider
		{
			get
			{
				return (ICharacterActorSharedDataProvider)base.sharedDataProvider;
			}
		}

        protected void Awake()
		{
			base.Awake();
			// Recorded here so that UpdateVisibility can restore the layer after the character has
			// been moved to the Hidden layer.
			originalLayer = base.gameObject.layer;
		}

		protected void Start()
		{
			
		}

		/// <summary>
		/// Dynamic destinations are re-resolved every dynamicPositionUpdateRate seconds rather than
		/// every frame, and only while the navigation controller is enabled.
		/// </summary>
		protected void Update()
		{
			if (navigationController != null && navigationController.enabled)
			{
				if (movementDestination != null && movementDestination.IsDynamic)
				{
					dynamicPositionUpdateTimeLeft -= Time.deltaTime;
					// The timer is reset to the full rate instead of carrying over the overshoot,
					// so two refreshes are always at least one rate apart.
					if (dynamicPositionUpdateTimeLeft <= 0f)
					{
						dynamicPositionUpdateTimeLeft = dynamicPositionUpdateRate;
						Vector3 worldPositionForDestination;
						if (sharedDataProvider.GetWorldPositionForDestination(this, movementDestination, out worldPositionForDestination))
						{
							// Small drifts are ignored: with an agent radius of 0.5 the target
							// must have moved at least 0.25 units before the path is changed.
							if (Vector3.Distance(worldPositionForDestination, movementWorldPosition) >= navMeshAgent.radius * 0.5f)
							{
								worldPositionForDestination = CorrectMovementDestination(worldPositionForDestination, 0f);
								// movementWorldPosition changes only when the controller accepts
								// the new target, so a rejected change is compared against the old
								// target again on the next tick.
								if (navigationController.ChangeDestination(worldPositionForDestination))
								{
									movementWorldPosition = worldPositionForDestination;
								}
							}
						}
						else
						{
							Debug.LogFormat("Failed to calculate new destination for actor {0} ('{1}'), destination: {2}. Movement failed.", new object[]
							{
								personInfo.id,
								base.gameObject.name,
								movementDestination
							});
							// Only the callback already pending gets WrongDestination here; no new
							// callback is passed.
							PerformStopMovement();
							ReportMovementCompleteResult(MovementResult.WrongDestination, null);
						}
					}
				}
				if (animator != null && blendAnimations && navigationController.enabled)
				{
					// While blending, the animator gets the agent's current speed each frame, and
					// the walk clip is chosen from it.
					animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, navigationController.velocity.magnitude);
				}
			}
		}

		void ICharacterActor.Init(ICharacterActorSharedDataProvider sharedDataProvider, int id, IPersonInfo personInfo, RoomConductor roomConductor, DisplayMode displayMode, RuntimeCharacterSetupData runtimeCharacterSetupData, CharacterActorSettings actorSettings, Vector3 worldPosition, Quaternion rotation)
		{
			// The queue and the agent are set up before base Init runs, and the transform is
			// placed before it, so the base sees the final pose.
			jobsQueue = new JobsQueue(this, 12);
			navMeshAgent = base.GetComponent<NavMeshAgent>();
			base.transform.position = worldPosition;
			base.transform.rotation = rotation;
			Init(sharedDataProvider, id, roomConductor, displayMode, true);
			this.personInfo = personInfo;
			this.runtimeCharacterSetupData = runtimeCharacterSetupData;
			this.actorSettings = actorSettings;
			assignedCursor = null;
			animator = base.GetComponent<Animator>();
			navMeshObstacle = base.GetComponent<NavMeshObstacle>();
			navigationController = base.GetComponent<NavigationController>();
            animationCompleteRouter = base.GetComponent<AnimationCompleteRouter>();
            bodyController = base.GetComponent<CharacterBodyController>();
			// Adding the body controller when it is missing lets CustomizeCharacter and
			// SetAnimation use it without null checks.
			if (bodyController == null)
			{
				bodyController = base.gameObject.AddComponent<CharacterBodyController>();
			}
			if (navigationController != null)
			{
				navigationController.onNavigationUpdate += OnNavigationUpdate;
				navigationController.onNavigationComplete += OnNavigationComplete;
				navigationController.onGetStoppedAvoidanceDelta = OnGetStoppedAvoidanceDelta;
			}
			CustomizeCharacter();
			if (animator != null && animator.runtimeAnimatorController != null)
			{
				// Gives this character its own copy of the controller asset instead of the shared
				// one.
				animator.runtimeAnimatorController = UnityEngine.Object.Instantiate<RuntimeAnimatorController>(animator.runtimeAnimatorController);
			}
			// The agent is switched on here only for characters that are not training; otherwise
			// its enabled state is left as found.
			if (!personInfo.isTraining)
			{
				navMeshAgent.enabled = true;
			}
			navMeshAgent.areaMask = SelectNavMeshAgentAreaMask(personInfo.state);
			// In Unity a lower avoidance number means higher priority, so a priority of 50 with a
			// delta of 10 becomes 40.
			navMeshAgent.avoidancePriority -= personInfo.stoppedAvoidanceDelta;
            // Characters in any other state keep whatever animation they already have.
            if (personInfo.state == PersonState.Idle || personInfo.state == PersonState.InQueue)
            {
                SetIdle();
            }
            UpdateVisibility();
        }

		void ICharacterActor.Move(Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete)
		{
			Vector3 worldPos;
			if (navMeshAgent != null && navigationController != null && sharedDataProvider.GetWorldPositionForDestination(this, destination, out worldPos))
			{
				// CorrectMovementDestination reads movementDestination, so it must be assigned
				// before the correction two lines down. movementWorldPosition keeps the
				// uncorrected position.
				movementDestination = destination;
				movementWorldPosition = worldPos;
				worldPos = CorrectMovementDestination(worldPos, 0f);
				// Resetting the timer puts the first dynamic refresh one full interval after this
				// call.
				dynamicPositionUpdateTimeLeft = dynamicPositionUpdateRate;
				PersonState state = personInfo.state;
				NavigationController.LinkTraverseMode linkTraverseMode;
				// Transit states cross navigation links automatically; every other state uses
				// manual traversal.
				switch (state)
				{
				case PersonState.Entering:
				case PersonState.Leaving:
				case PersonState.InQueue:
				case PersonState.WorkoutPending:
					linkTraverseMode = NavigationController.LinkTraverseMode.Automatic;
					break;
				default:
					linkTraverseMode = NavigationController.LinkTraverseMode.Manual;
					break;
				}
				// The area mask is taken from the state now, not when the queued job later runs.
				int areaMask = SelectNavMeshAgentAreaMask(state);
				jobsQueue.QueueJob(StartMovementJob(worldPos, movementSettingsInfo, linkTraverseMode, areaMask, onMovementComplete));
			}
			else
			{
				Debug.LogFormat("Failed to get world position for destination '{0}', actor: {1} ('{2}').", new object[]
				{
					destination,
					id,
					personInfo.name
				});
				// If resolving fails or a component is missing, both the old pending callback and
				// the new one get WrongDestination right away.
				ReportMovementCompleteResult(MovementResult.WrongDestination, onMovementComplete);
			}
		}

		void ICharacterActor.StopMovement()
		{
			// Ignored while an exercise is running. Otherwise it halts navigation, returns to idle
			// and reports Stopped to whichever callback is pending.
			if (runningExercise)
			{
				return;
			}
			PerformStopMovement();
			ReportMovementCompleteResult(MovementResult.Stopped, null);
		}

		void ICharacterActor.TeleportTo(Vector3 worldPosition)
		{
			if (navigationController != null && !navigationController.TeleportTo(worldPosition))
			{
			}
		}

		void ICharacterActor.ChangeMovementMode(MovementMode mode)
		{
			if (navMeshAgent != null && navigationController != null && navigationController.enabled)
			{
				// The clip is swapped only if the character is already in the walking category, so
				// a standing character is not put into a walk cycle. The speed is updated either
				// way.
				if (animator != null && IsAnimation(CharacterBodyController.animCategoryWalking))
				{
					int animationIdx = (int)GetWalkingAnimation(mode, blendAnimations);
					SetAnimation(CharacterBodyController.animCategoryWalking, animationIdx, 1f);
				}
				float movementSpeed = GetMovementSpeed(mode);
				navigationController.SetSpeed(movementSpeed);
			}
		}

		/// <summary>
		/// Releases the cursor and the portrait and unsubscribes the navigation handlers before
		/// base teardown, so later navigation events no longer reach this actor.
		/// </summary>
		public override void Destroy()
		{
			HideSelectionCursor();
			if (portrait != null)
			{
				UnityEngine.Object.Destroy(portrait);
				portrait = null;
			}
			personInfo = null;
			if (navigationController != null)
			{
				navigationController.onNavigationUpdate -= OnNavigationUpdate;
				navigationController.onNavigationComplete -= OnNavigationComplete;
			}
			base.Destroy();
		}

		public override void SetSelection(bool selected)
        {
            if (selected)
            {
                // The cursor, the scale ping and turning to the camera happen only in Idle,
                // ExerciseComplete or Refused. The select sound plays in every state.
                if (personInfo.state == PersonState.Idle || personInfo.state == PersonState.ExerciseComplete || personInfo.state == PersonState.Refused)
                {
                    ShowSelectionCursor();
                    SelectionPingScale();
                    if (personInfo.isPlayerControllable)
                    {
                        RotateTowardsCamera();
                    }
                }
                Sound.instance.VisitorSelect();
            }
            else
            {
                HideSelectionCursor();
            }
            if (currentOverheadUIIcon != null)
            {
                // The overhead icon is drawn in front while the character is selected and goes
                // back when it is deselected.
                currentOverheadUIIcon.FrontIcon = selected;
            }
        }

		public override void SetDisplayMode(DisplayMode displayMode)
		{
			base.SetDisplayMode(displayMode);
			UpdateVisibility();
		}

		public void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
		{
			// The turn is queued before the emote job, so when a turn is needed the character
			// faces the camera first. A speed of zero snaps the rotation at once.
			if (rotateTowardsCamera)
			{
				DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed, null);
			}
			jobsQueue.QueueJob(PlayEmoteAnimationJob(animationId, loopCount, onComplete));
		}

		public void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete)
		{
			// A job is queued only when there is an angle to turn at a positive speed; otherwise
			// the rotation is snapped or skipped and onComplete runs immediately.
			DoLookAt(worldLookAtPosition, actorSettings.interactionRotationSpeed, onComplete);
		}

		void ICharacterActor.QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			// For exercises flagged EndsInOffline nothing is animated: only runningExercise is
			// set, so moves and stops are ignored until the matching end call.
			if ((flags & ExerciseFlags.EndsInOffline) == (ExerciseFlags)0)
			{
				jobsQueue.QueueJob(StartEquipmentExerciseJob(equipmentInteractionProvider, equipmentId, exerciseTier, exerciseAnimation, initiator, duration, flags, speed));
			}
			else
			{
				runningExercise = true;
			}
		}

		void ICharacterActor.QueueSwitchEquipmentExercise(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed)
		{
			jobsQueue.QueueJob(SwitchEquipmentExerciseJob(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed));
		}

		void ICharacterActor.QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, ExerciseFlags flags)
		{
			if ((flags & ExerciseFlags.EndsInOffline) == (ExerciseFlags)0)
			{
				jobsQueue.QueueJob(EndEquipmentExerciseJob(equipmentInteractionProvider, equipmentId, flags));
			}
			else
			{
				// In the offline case the character is placed at once at a randomized leaving
				// point and the flag is cleared. This happens synchronously, with no queued job
				// and no interpolation.
				IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
				if (equipmentActor != null)
				{
					NavigationPoint leavingPoint = equipmentActor.GetLeavingPoint(base.transform.position, navigationAreaMask);
                    base.transform.position = CorrectMovementDestination(RandomizePositionInCircle(leavingPoint.position), 0f);
					base.transform.rotation = leavingPoint.rotation;
				}
				runningExercise = false;
			}
		}

		public virtual CharacterPortrait GetPortrait()
		{
			// Created lazily on first request and cached; Destroy clears the cache.
			if (portrait == null)
			{
				portrait = runtimeCharacterSetupData.CreatePortrait(base.transform, personInfo.appearance, actorSettings.portraitMaterialPolicyName);
			}
			return portrait;
		}

		/// <summary>
		/// Returns a point on the line from this actor toward position, at (other radius + own
		/// radius) × multiplier. For example, radii 0.3 and 0.5 with multiplier 1.5 give 1.2 units.
		/// A multiplier of zero returns the actor's own position.
		/// </summary>
		public Vector3 GetNearestWorldPoint(Vector3 position, float otherAgentRadius, float distanceMultiplier)
		{
			Vector3 result = base.transform.position;
			if (distanceMultiplier != 0f)
			{
				Vector3 direction = position - base.transform.position;
				float distance = otherAgentRadius * distanceMultiplier + navigationAgentRadius * distanceMultiplier;
				result = base.transform.position + direction.normalized * distance;
			}
			return result;
		}

		void ICharacterActor.UpdateCharacterType(IPersonInfo personInfo)
		{
			this.personInfo = personInfo;
			CustomizeCharacter();
		}

		void ICharacterActor.UpdateAppearance()
		{
			CustomizeCharacter();
		}

		void ICharacterActor.TransferToRoom(RoomConductor roomConductor)
		{
			if (this.roomConductor != roomConductor)
			{
				this.roomConductor = roomConductor;
				// worldPositionStays is true, so the world pose is kept while the local
				// coordinates change; the notification then reports the position in the new room's
				// coordinates.
				base.transform.SetParent(roomConductor.roomObject.transform, true);
				NotifyPositionUpdate();
			}
		}

		private void CustomizeCharacter()
		{
			// An existing portrait is re-customized as well, so it keeps matching the body.
			bodyController.Customize(runtimeCharacterSetupData, personInfo.appearance);
			if (portrait != null)
			{
				portrait.bodyController.Customize(runtimeCharacterSetupData, personInfo.appearance);
			}
		}

		private void UpdateVisibility()
		{
			int layer;
			// InQueue, N00 and Leaving characters stay on their original layer even in Hidden
			// display mode.
			if (personInfo != null && (personInfo.state == PersonState.InQueue || personInfo.state == PersonState.N00 || personInfo.state == PersonState.Leaving))
			{
				layer = originalLayer;
			}
			else
			{
				layer = ((displayMode == DisplayMode.Hidden) ? LayerMask.NameToLayer("Hidden") : originalLayer);
			}
			base.gameObject.layer = layer;
			// Only direct children are iterated, and each is passed to SetLayerRecursive. The
			// portrait's child is skipped so it keeps its own layer.
			foreach (Transform child in base.transform)
			{
				if (portrait == null || !object.ReferenceEquals(child, portrait.transform))
				{
					child.SetLayerRecursive(layer);
				}
			}
		}

		private int SetAnimation(string categoryName, int animationIdx, float speed)
		{
			// Only a warning: when the agent is following a path and the category is not walking,
			// the animation is still applied.
			if (navMeshAgent != null && navMeshAgent.enabled && navMeshAgent.hasPath && categoryName != CharacterBodyController.animCategoryWalking)
			{
				Debug.LogWarningFormat("NavMeshAgent is active when you're trying to set animation! Actor: {0} ({1}), GO: '{2}', Category: '{3}', AnimationIdx: {4}.", new object[]
				{
					id,
					personInfo.name,
					base.gameObject.name,
                    categoryName,
					animationIdx
				});
			}
			return bodyController.SetAnimation(categoryName, animationIdx, speed);
		}

		private bool IsAnimation(string categoryName)
		{
			return bodyController.IsAnimation(categoryName);
		}

		private bool IsAnimation(string categoryName, int animationIdx)
		{
			return bodyController.IsAnimation(categoryName, animationIdx);
		}

		private bool IsAnimation(int categoryIdx, int animationIdx)
		{
			return bodyController.IsAnimation(categoryIdx, animationIdx);
		}

		private int GetAnimation()
		{
			return bodyController.GetAnimation();
		}

		private int GetAnimation(out int animationIdx)
		{
			return bodyController.GetAnimation(out animationIdx);
		}

		private bool IsOneOfAnimationCategories(params string[] categories)
		{
			return bodyController.IsOneOfAnimationCategories(categories);
		}

		private void SetIdle()
		{
			bool useExtendedIdleAnimation = personInfo.useExtendedIdleAnimation;
			// Chooses the extended idle or the passive idle from personInfo, and passes -1 as the
			// animation index.
			SetAnimation(useExtendedIdleAnimation ? CharacterBodyController.animCategoryIdleComplete : CharacterBodyController.animCategoryIdlePassive, -1, 1f);
		}

		private void ReportMovementCompleteResult(MovementResult result, Action<int, MovementResult> newOnMovementComplete = null)
		{
			// The pending callback is cleared before it is invoked, so a nested report cannot fire
			// it a second time. The new callback is invoked after it with the same result.
			Action<int, MovementResult> pendingCallback = onMovementComplete;
			onMovementComplete = null;
			if (pendingCallback != null)
			{
				pendingCallback(id, result);
			}
			if (newOnMovementComplete != null)
			{
				newOnMovementComplete(id, result);
			}
		}

		private IEnumerator LookAtJob(float time, Vector3 eulerAngles, Action onComplete)
		{
			yield return null;
			if (runningExercise)
			{
				yield break;
			}
			// The tween runs only when the character stands still in an idle or social animation.
			// In every other case onComplete still runs, but no rotation happens.
			if (navigationController == null || !navigationController.enabled)
			{
				if (IsOneOfAnimationCategories(new string[]
				{
					CharacterBodyController.animCategoryIdlePassive,
					CharacterBodyController.animCategoryIdleComplete,
					CharacterBodyController.animCategorySocial
				}))
				{
					// This local id is the tween id and hides the actor's id inside the iterator.
					int id = LeanTween.rotate(base.gameObject, eulerAngles, time).id;
					yield return new WaitUntil(delegate ()
					{
                        // If LeanTween throws, the wait counts the tween as finished, so the job
                        // does not block the queue.
                        try
                        {
                            return !LeanTween.isTweening(id);
                        }
                        catch (Exception)
                        {
                            return true;
                        }
					});
				}
			}
			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		private IEnumerator StartEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			yield return null;
			if (runningExercise)
			{
				yield break;
			}
			// The agent is disabled first so it does not pull the transform back while the
			// character is moved onto the equipment.
			if (navMeshAgent != null)
			{
				navMeshAgent.enabled = false;
			}
			IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (equipmentActor == null)
			{
				yield break;
			}
			NavigationPoint? lastClosestApproachingPoint = equipmentActor.GetLastClosestApproachingPoint();
			// A remembered approach point is preferred; otherwise the point nearest the current
			// position for this tier and area mask is used.
			NavigationPoint approachingNavPoint = lastClosestApproachingPoint.HasValue ? lastClosestApproachingPoint.Value : equipmentActor.GetClosestApproachingPoint(base.transform.position, navigationAreaMask, exerciseTier);
			if (runtimeCharacterSetupData.csd.exerciseApproachTransitionTime > 0f)
			{
				yield return approachingNavPoint.InterpolateTo(base.gameObject, new float?(runtimeCharacterSetupData.csd.exerciseApproachTransitionTime), new float?(runtimeCharacterSetupData.csd.exerciseApproachTransitionTime));
			}
			else
			{
				base.transform.position = approachingNavPoint.position;
				base.transform.rotation = approachingNavPoint.rotation;
			}
			// The equipment is looked up again because the approach interpolation spans frames and
			// the equipment may be gone by then.
			equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (equipmentActor == null)
			{
				yield break;
			}
			NavigationPoint navPoint = equipmentActor.StartUsingEquipment(base.transform, exerciseTier);
			if (shadowRenderer != null)
			{
				shadowRenderer.gameObject.SetActive(false);
			}
			SetAnimation(CharacterBodyController.animCategoryEquipment, exerciseAnimation, speed);
			// eventRedirectionTarget points at the equipment while it is in use, and
			// EndEquipmentExerciseJob clears it.
			eventRedirectionTarget = equipmentActor.gameObject;
			yield return navPoint.InterpolateTo(base.gameObject, null, null);
			if (navMeshObstacle != null)
			{
				navMeshObstacle.enabled = true;
			}
			// Set only after the character is in place, so jobs that check the flag keep running
			// during the approach.
			runningExercise = true;
			yield break;
		}

		private IEnumerator SwitchEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed)
		{
			yield return null;
			if (!runningExercise)
			{
				yield break;
			}
			// The equipment comes from personInfo.workoutEquipmentId, not from an id passed in.
			IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(personInfo.workoutEquipmentId);
			if (equipmentActor == null)
			{
				yield break;
			}
			NavigationPoint navPoint = equipmentActor.StartUsingEquipment(base.transform, exerciseTier);
			SetAnimation(CharacterBodyController.animCategoryEquipment, exerciseAnimation, speed);
			yield return navPoint.InterpolateTo(base.gameObject, null, null);
			yield break;
		}

		private IEnumerator EndEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId, ExerciseFlags flags)
		{
			yield return null;
			// The lookup happens before the flag check, so a missing actor is known before the
			// teardown below.
			IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (!runningExercise)
			{
				yield break;
			}
			// Undoes the start job's changes in reverse: the shadow comes back, the obstacle is
			// turned off and event redirection is cleared.
			if (shadowRenderer != null)
			{
				shadowRenderer.gameObject.SetActive(true);
			}
			if (navMeshObstacle != null)
			{
				navMeshObstacle.enabled = false;
			}
			eventRedirectionTarget = null;
			// With the equipment gone there is nothing to leave, so the actor goes idle where it is.
			if (equipmentActor == null)
			{
				SetIdle();
				if (navMeshAgent != null)
				{
					navMeshAgent.enabled = true;
				}
				runningExercise = false;
				yield break;
			}
			NavigationPoint navPoint = equipmentActor.GetLeavingPoint(base.transform.position, navigationAreaMask);
			SetIdle();
			equipmentActor.StopUsingEquipment();
			// NavigationPoint is a value type, so only this local copy is moved. It is shifted
			// within two agent radii and then snapped toward the navmesh.
			navPoint.position = CorrectMovementDestination(RandomizePositionInCircle(navPoint.position), 0f);
			yield return navPoint.InterpolateTo(base.gameObject, null, null);
			// Waits for the idle transition on layer 0 to finish before the agent takes control
			// again.
			if (animator.IsInTransition(0))
			{
				yield return new WaitUntil(delegate ()
				{
					return !animator.IsInTransition(0);
				});
			}
			if (navMeshAgent != null)
			{
				navMeshAgent.enabled = true;
			}
			runningExercise = false;
			yield break;
		}

		private IEnumerator StartMovementJob(Vector3 targetWorldPos, IMovementSettingsInfo movementSettingsInfo, NavigationController.LinkTraverseMode linkTraverseMode, int areaMask, Action<int, MovementResult> onMovementComplete)
		{
			yield return null;
			if (runningExercise)
			{
				yield break;
			}
			Vector3 distanceVector = targetWorldPos - base.transform.position;
			float distance = distanceVector.magnitude;
			// At or under max(stoppingDistance, epsilon) no navigation starts; the character is
			// already there.
			if (distance > Math.Max(navMeshAgent.stoppingDistance, Mathf.Epsilon))
			{
				float speed = GetMovementSpeed(movementSettingsInfo.mode);
				NavigationController.NavigationResult startNavigationResult = navigationController.StartNavigation(targetWorldPos, speed, linkTraverseMode, movementSettingsInfo.priorityDelta, areaMask);
				// Complete here only means navigation started. The final result comes later
				// through OnNavigationComplete.
				if (startNavigationResult == NavigationController.NavigationResult.Complete)
				{
					int rotateTweenId = -1;
					if (navigationController.enabled && navMeshAgent.pathPending)
					{
						// Waits for the path so steeringTarget points along the route, and stops
						// waiting if navigation is disabled meanwhile.
						yield return new WaitWhile(delegate ()
						{
                            return navigationController.enabled && navMeshAgent.pathPending;
						});
					}
					bool failed = false;
					if (navigationController.enabled)
					{
						if (actorSettings.moveStartRotationSpeed > 0f)
						{
							Vector3 direction = (navMeshAgent.steeringTarget - base.transform.position).normalized;
							direction.y = 0f;
							if (direction != Vector3.zero)
							{
								Quaternion toRotation = Quaternion.LookRotation(direction);
								float angle = Quaternion.Angle(toRotation, base.transform.rotation);
								if (angle > 0f)
								{
									// The agent's own rotation is turned off so it does not fight
									// the tween.
									navMeshAgent.updateRotation = false;
									// With a rotation speed of 360 degrees per second and a 90
									// degree turn, the time is 0.25 seconds.
									float time = 1f / actorSettings.moveStartRotationSpeed * angle;
									rotateTweenId = LeanTween.rotate(base.gameObject, toRotation.eulerAngles, time).id;
								}
							}
						}
						blendAnimations = movementSettingsInfo.blendAnimations;
						if (animator != null)
						{
							int animationIdx = (int)GetWalkingAnimation(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations);
							SetAnimation(CharacterBodyController.animCategoryWalking, animationIdx, 1f);
						}
					}
					else
					{
						failed = true;
					}
					if (rotateTweenId >= 0)
					{
						if (navigationController.enabled)
						{
							yield return new WaitWhile(() => LeanTween.isTweening(rotateTweenId));
						}
						else
						{
							// If navigation stopped during the turn, the tween is cancelled rather
							// than awaited.
							LeanTween.cancel(rotateTweenId);
						}
					}
					// Restored on every path out of the turn, including the failed ones.
					navMeshAgent.updateRotation = true;
					if (!navigationController.enabled)
					{
						failed = true;
					}
					if (failed)
					{
						PerformStopMovement();
						ReportMovementCompleteResult(MovementResult.Failed, onMovementComplete);
					}
					else
					{
						// The earlier caller learns its movement was replaced by a new one, then
						// the new callback becomes the only pending one, because the field was
						// just cleared.
						ReportMovementCompleteResult(MovementResult.UpdatedDestination, null);
						this.onMovementComplete += onMovementComplete;
					}
				}
				else if (startNavigationResult == NavigationController.NavigationResult.Failed)
				{
					PerformStopMovement();
					ReportMovementCompleteResult(MovementResult.Failed, onMovementComplete);
				}
				else if (startNavigationResult == NavigationController.NavigationResult.NoNavMesh)
				{
					PerformStopMovement();
					ReportMovementCompleteResult(MovementResult.NoNavMesh, onMovementComplete);
				}
			}
			else
			{
				// Only reached when the target is within the stopping distance. The quick slide
				// applies when quickInterpolationDistance is set and the gap is larger than it:
				// with stopping 0.5, quick 0.1 and a gap of 0.3, the character slides over
				// quickInterpolationTime.
				if (runtimeCharacterSetupData.csd.quickInterpolationDistance > Mathf.Epsilon && distance > runtimeCharacterSetupData.csd.quickInterpolationDistance)
				{
					NavigationPoint navPoint = new NavigationPoint(targetWorldPos, base.transform.rotation, runtimeCharacterSetupData.csd.quickInterpolationTime, runtimeCharacterSetupData.csd.quickInterpolationTime);
					yield return navPoint.InterpolateTo(base.gameObject, null, null);
				}
				PerformStopMovement();
				ReportMovementCompleteResult(MovementResult.Complete, onMovementComplete);
			}
			yield break;
		}

		private IEnumerator PlayEmoteAnimationJob(AnimationSocial animationId, int loopCount, Action onComplete)
		{
			yield return null;
			if (runningExercise)
			{
				yield break;
			}
			// Emotes play only when the character stands still in an idle or social animation;
			// otherwise onComplete just runs.
			if (animator != null && (navigationController == null || !navigationController.enabled) && IsOneOfAnimationCategories(new string[]
			{
				CharacterBodyController.animCategoryIdlePassive,
				CharacterBodyController.animCategoryIdleComplete,
				CharacterBodyController.animCategorySocial
			}))
			{
				SetAnimation(CharacterBodyController.animCategorySocial, (int)animationId, 1f);
				yield return new WaitUntil(() => !animator.IsInTransition(0));
				// A negative loopCount skips the wait: onComplete runs after the transition and
				// the social animation keeps playing.
				if (animationCompleteRouter != null && loopCount >= 0 && (navigationController == null || !navigationController.enabled))
				{
					if (IsAnimation(CharacterBodyController.animCategorySocial))
					{
						bool finished = false;
						UnityAction<int> tmpAction = null;
						AnimationCompleteRouter.AnimationCompleteEvent animationCompleteEvent = animationCompleteRouter.animationCompleteEvent;
						tmpAction = delegate (int currentLoop)
						{
							// With loopCount 0 the first completion ends the emote. With loopCount
							// 2, a reported loop 1 is ignored and loop 2 ends it.
							if (loopCount == 0 || currentLoop >= loopCount)
							{
								finished = true;
							}
						};
						animationCompleteEvent.AddListener(tmpAction);
						// The wait also ends early if navigation starts or the animation leaves
						// the social category.
						yield return new WaitUntil(() => finished || (navigationController != null && navigationController.enabled) || !IsAnimation(CharacterBodyController.animCategorySocial));
						animationCompleteRouter.animationCompleteEvent.RemoveListener(tmpAction);
						SetIdle();
						yield return new WaitUntil(() => !animator.IsInTransition(0));
						if (onComplete != null)
						{
							onComplete();
						}
						yield break;
					}
				}
			}
			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		private int OnGetStoppedAvoidanceDelta()
		{
			// The controller gets 0 once Destroy has cleared personInfo.
			return (personInfo == null) ? 0 : personInfo.stoppedAvoidanceDelta;
		}

		private void OnNavigationUpdate()
		{
			NotifyPositionUpdate();
		}

		private void OnNavigationComplete(NavigationController.NavigationResult result)
		{
			// Velocity is reset and idle is set before reporting, so callbacks see a standing
			// character.
			if (animator != null)
			{
				if (blendAnimations)
				{
					animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);
				}
				blendAnimations = false;
				SetIdle();
			}
			NotifyPositionUpdate();
			switch (result)
			{
			case NavigationController.NavigationResult.Complete:
				ReportMovementCompleteResult(MovementResult.Complete, null);
				return;
			case NavigationController.NavigationResult.Failed:
				ReportMovementCompleteResult(MovementResult.Failed, null);
				return;
            case NavigationController.NavigationResult.Stuck:
                ReportMovementCompleteResult(MovementResult.Stuck, null);
                return;
            case NavigationController.NavigationResult.NoNavMesh:
				ReportMovementCompleteResult(MovementResult.NoNavMesh, null);
				return;
			// Any other result reports nothing and leaves the callback pending.
			default:
				return;
			}
		}

		private void RotateTowardsCamera()
		{
			DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed, null);
		}

		private void SelectionPingScale()
		{
			if (actorSettings.selectionPingScale.magnitude > 0f && actorSettings.selectionPingTime > 0f)
			{
				// setLoopPingPong(1) scales to the configured size once and back. It runs only
				// when both the scale and the time are non-zero.
				LeanTween.scale(base.gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime).setLoopPingPong(1);
			}
		}

		private void ShowSelectionCursor()
		{
			// At most one cursor is attached. It is parented with worldPositionStays false, so it
			// keeps its own local offset under the character.
			if (assignedCursor == null)
			{
				GameObject cursorObject = sharedDataProvider.GetCursorObject(cursorType);
				if (cursorObject != null)
				{
					cursorObject.transform.SetParent(base.transform, false);
					cursorObject.gameObject.SetActive(true);
					assignedCursor = cursorObject;
				}
			}
		}

		private void NotifyPositionUpdate()
		{
			// Coordinates are computed only when someone is subscribed. Local position and
			// rotation are used because the actor is a child of the room object.
			if (onCharacterActorPositionUpdated != null)
			{
                RoomCoordinates coords = roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(base.transform.localPosition);
				float eulerY = base.transform.localRotation.eulerAngles.y;
				if (onCharacterActorPositionUpdated != null)
				{
					onCharacterActorPositionUpdated(id, coords, eulerY);
				}
			}
		}

		private int SelectNavMeshAgentAreaMask(PersonState state)
		{
			// InQueue, N00, Leaving and WorkoutPending use the transfer mask; every other state
			// walks on the normal mask.
			return (state == PersonState.InQueue || state == PersonState.N00 || state == PersonState.Leaving || state == PersonState.WorkoutPending) ? runtimeCharacterSetupData.transferAreaMask : runtimeCharacterSetupData.normalWalkAreaMask;
		}

		private void HideSelectionCursor()
		{
			if (assignedCursor != null)
			{
				// When RememberParent is present, the cursor goes back to the parent it recorded
				// before being hidden.
				RememberParent rememberParent = assignedCursor.GetComponent<RememberParent>();
				if (rememberParent != null)
				{
					rememberParent.ResetParent(false);
				}
				assignedCursor.SetActive(false);
				assignedCursor = null;
			}
		}

		private void DoLookAt(Vector3 worldLookAtPosition, float rotationSpeed, Action onComplete = null)
		{
			Vector3 direction = worldLookAtPosition - base.transform.position;
			// The direction is flattened so the character only turns around the vertical axis. A
			// target directly above or at the actor gives zero, and onComplete runs at once.
			direction.y = 0f;
			if (direction != Vector3.zero)
			{
				direction.Normalize();
				Quaternion toRotation = Quaternion.LookRotation(direction);
				if (rotationSpeed > 0f)
				{
					float angle = Quaternion.Angle(toRotation, base.transform.rotation);
					if (angle > 0f)
					{
						// Time is angle divided by speed: 180 degrees at 360 degrees per second
						// gives 0.5 seconds. The job then calls onComplete itself.
						float time = 1f / rotationSpeed * angle;
						jobsQueue.QueueJob(LookAtJob(time, toRotation.eulerAngles, onComplete));
						return;
					}
				}
				else
				{
					base.transform.rotation = toRotation;
				}
			}
			if (onComplete != null)
			{
				onComplete();
			}
		}

		private void PerformStopMovement()
		{
			// Navigation is stopped only when the controller is active; the animation reset below
			// runs in every case.
			if (navMeshAgent != null && navigationController != null && navigationController.enabled)
			{
				navigationController.StopMovement();
				NotifyPositionUpdate();
			}
			if (animator != null)
			{
				if (blendAnimations)
				{
					animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);
				}
				blendAnimations = false;
				SetIdle();
			}
		}

		private float GetMovementSpeed(MovementMode mode)
		{
			// The mode value is clamped into the speeds array: a negative value uses entry 0, and
			// with three speeds a value of 5 uses entry 2.
			int speedIdx = Math.Min(actorSettings.movementSpeeds.Length - 1, Math.Max(0, (int)mode));
			return actorSettings.movementSpeeds[speedIdx];
		}

        private Vector3 CorrectMovementDestination(Vector3 newWorldPosition, float maxDistance = 0f)
        {
            // Snapping happens only when the destination's distance multiplier is larger than the
            // agent radius.
            if (Math.Abs(movementDestination.DistanceMultiplier) > navMeshAgent.radius)
            {
                // The search radius is the smaller of ten agent radii and the given maxDistance,
                // or the distance to the target when maxDistance is 0. With radius 0.5, a target 3
                // units away searches 3 and one 8 away searches 5. If sampling fails, the position
                // is returned unchanged.
                if (navigationController.SamplePosition(newWorldPosition,
                    Math.Min(navMeshAgent.radius * 10.0f, maxDistance > 0 ? maxDistance : Vector3.Distance(transform.position, newWorldPosition)), out NavMeshHit hit))
                {
                    newWorldPosition = hit.position;
                }
            }
            return newWorldPosition;
        }

        private Vector3 RandomizePositionInCircle(Vector3 position)
        {
            // Picks a random offset within a circle of two agent radii on the XZ plane; height is
            // kept.
            Vector2 circleV = UnityEngine.Random.insideUnitCircle * navMeshAgent.radius * 2.0f;
            return new Vector3(position.x + circleV.x, position.y, position.z + circleV.y);
        }

        #region Debug
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogLocal(string label)
		{
		}

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogLocal(string label, string format, params object[] args)
		{
		}

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogWarningLocal(string label)
		{
		}

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogWarningLocal(string label, string format, params object[] args)
		{
		}

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogErrorLocal(string label)
		{
		}

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugLogErrorLocal(string label, string format, params object[] args)
		{
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Passed to the shared data provider to choose which cursor object to show.
		/// </summary>
		[SerializeField]
		protected CharacterCursorType cursorType;

		protected RuntimeCharacterSetupData runtimeCharacterSetupData;

		protected CharacterBodyController bodyController = null;

		protected Animator animator;

		protected NavMeshAgent navMeshAgent = null;

		protected NavMeshObstacle navMeshObstacle = null;

        protected NavigationController navigationController = null;

		protected CharacterActorSettings actorSettings = null;

		protected GameObject assignedCursor;

		protected CharacterPortrait portrait;

		protected AnimationCompleteRouter animationCompleteRouter = null;

		protected JobsQueue jobsQueue;

		/// <summary>
		/// Holds the callback for the movement in progress. ReportMovementCompleteResult clears it
		/// before invoking it.
		/// </summary>
		protected Action<int, MovementResult> onMovementComplete;

		/// <summary>
		/// Seconds between re-resolving a dynamic destination in Update.
		/// </summary>
		[SerializeField]
		protected float dynamicPositionUpdateRate = 0.333f;

		protected int originalLayer;

		/// <summary>
		/// Starts non-null because CorrectMovementDestination dereferences it, including on the
		/// offline end-of-exercise path, which can run before any Move.
		/// </summary>
		protected Destination movementDestination = new CoordinatesDestination(RoomCoordinates.Zero);

		/// <summary>
		/// The last accepted target, which Update compares against to decide whether to re-path.
		/// </summary>
		protected Vector3 movementWorldPosition;

		/// <summary>
		/// Set from the movement settings when walking starts, and cleared with the velocity
		/// parameter when movement stops or completes.
		/// </summary>
		protected bool blendAnimations;

		/// <summary>
		/// True while the character is on equipment, or marked as exercising offline; it gates the
		/// queued jobs and StopMovement.
		/// </summary>
		protected bool runningExercise;

		protected float dynamicPositionUpdateTimeLeft;
		#endregion

	}
}
