/*
 * Drives the on-screen side of one character: Init gathers its components, customizes the body and
 * an optional portrait, picks a navmesh area mask and sets the starting animation and render
 * layer. Movement, look-at turns, emotes and equipment exercises are turned into coroutine jobs
 * that QueueJob and JobWrapper run strictly one after another. During navigation, Update feeds the
 * agent's speed to the animator and follows destinations that can move, while NavigationController
 * events publish room coordinates and finish the pending onMovementComplete callback. SetAnimation
 * maps a category name and clip index onto animator integer parameters, and can also swap a clip
 * in an override controller. The layer, the area mask, the idle choice and what selection does all
 * depend on personInfo's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using APIExtensions;
using View.AnimatorHelpers;
using View.Actions;
using View.Actors.Helpers;
using View.Actors.Settings;
using View.Actors.Setup;
using View.NavigationHelpers;
using View.Rooms;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Presentation.Providers;

namespace View.Actors
{
    /// <summary>
    /// Represents a complex character. A venue goer, player, fitness or training staff, etc.
    /// </summary>
    public abstract class CharacterActor : Actor<int>, ICharacterActor
    {
        #region Public Members

        /// <exclude />
        public event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

        /// <exclude />
        public IPersonInfo personInfo { get; private set; }

        #endregion

        #region Protected Members

        /// <exclude />
        protected ICharacterActorSharedDataProvider sharedDataProvider
        {
            // The base class holds the provider under a wider type. This cast assumes the provider
            // came in through ICharacterActor.Init, which passes an
            // ICharacterActorSharedDataProvider to the base Init.
            get { return (ICharacterActorSharedDataProvider)base.sharedDataProvider; }
        }

        #endregion

        #region Constants

        /// <exclude />
        private static readonly int initialJobsCount = 8;

        /// <exclude />
        private static readonly int maxJobsWarningCount = 20;

        /// <summary>
        /// Social Animation Category.
        /// </summary>
        private static readonly string animCategorySocial = "Social";
        /// <summary>
        /// IdleComplete Animation Category.
        /// </summary>
        private static readonly string animCategoryIdleComplete = "IdleComplete";
        /// <summary>
        /// IdlePassive Animation Category.
        /// </summary>
        private static readonly string animCategoryIdlePassive =  "IdlePassive";
        /// <summary>
        /// Equipment Animation Category.
        /// </summary>
        private static readonly string animCategoryEquipment =    "Equipment";
        /// <summary>
        /// Walking Animation Category.
        /// </summary>
        private static readonly string animCategoryWalking =      "Walking";

        #endregion

        #region Shared variables

        /// <exclude />
        [SerializeField]
        protected GameObject                                        portraitPrefab = null;
        /// <exclude />
        [SerializeField]
        protected CharacterCursorType                               cursorType = CharacterCursorType.None;

        /// <exclude />
        protected CharacterSetupData                                characterSetupData;
        /// <exclude />
        protected RuntimeCharacterSetupData                         runtimeCharacterSetupData;

        /// <exclude />
        protected CharacterBodyController                           bodyController;

        /// <exclude />
        protected Animator                                          animator;
        /// <exclude />
        protected NavMeshAgent                                      navMeshAgent;
        /// <exclude />
        protected NavMeshObstacle                                   navMeshObstacle;
        /// <exclude />
        protected List<IEnumerator>                                 jobsQueue;
        /// <exclude />
        protected NavigationController                              navigationController;
        /// <exclude />
        protected CharacterActorSettings                            actorSettings;
        /// <exclude />
        protected GameObject                                        assignedCursor;
        /// <exclude />
        protected CharacterPortrait                                 portrait;
        /// <exclude />
        protected AnimationCompleteRouter                           animationCompleteRouter;
        
        /// <exclude />
        protected Action<int, MovementResult>                       onMovementComplete;
        
        /// <exclude />
        protected int                                               originalLayer;
        /// <exclude />
        protected CharacterDestination                              movementDestination;
        /// <exclude />
        protected Vector3                                           movementWorldPosition;
        /// <exclude />
        protected bool                                              blendAnimations;

        #endregion

        #region Constructor

        /// <exclude />
        protected CharacterActor() {}

        /// <exclude />
        protected void Awake()
        {
            base.Awake();
            // The prefab's own layer is kept so that UpdateVisibility can switch back to it after
            // using the "Hidden" layer.
            originalLayer = gameObject.layer;
        }

        /// <exclude />
        protected void Start()
        {                            
        }

        #endregion

        #region Update

        /// <exclude />
        protected void Update()
        {           
            // The per-frame work runs only while the navigation controller is active. That work is
            // feeding speed to the animator and re-targeting a destination that can move.
            if (navigationController != null && navigationController.enabled)
            {                                
                if (animator != null && blendAnimations)
                {
                    // With blended locomotion the walking category runs the Auto clip (see
                    // GetWalkingAnimation). The animator then picks its gait from this speed
                    // value, and StopMovement and OnNavigationComplete set it back to zero.
                    animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, navigationController.velocity.magnitude);
                }

                // A dynamic destination is resolved again every frame through the provider. A
                // static one keeps the world point captured in Move.
                if (movementDestination.isDynamic)
                {                    
                    Vector3 newPosition;                    
                    // A new path is asked for only when the resolved point differs from the last
                    // one. A target that stays still therefore costs one lookup per frame and no
                    // re-navigation.
                    if (sharedDataProvider.GetWorldPositionForDestination(this, movementDestination, out newPosition) && 
                        newPosition != movementWorldPosition)
                    {                        
                        // movementWorldPosition changes only when ChangeDestination accepts the
                        // point. A rejected change is tried again on the next frame, because the
                        // stored point still differs.
                        if (navigationController.ChangeDestination(newPosition))
                            movementWorldPosition = newPosition;
                    }
                }                
            }
        }

        #endregion

        #region ICharacterActor interface

        // init related members
        void ICharacterActor.Init(
            ICharacterActorSharedDataProvider   sharedDataProvider,
            int                                 id,
            IPersonInfo                         personInfo,
            RoomConductor                       roomConductor,
            DisplayMode                         displayMode,
            CharacterSetupData                  characterSetupData,
            RuntimeCharacterSetupData           runtimeCharacterSetupData,
            CharacterActorSettings              actorSettings,
            Vector3                             worldPosition,
            Quaternion                          rotation)
        {
            transform.position = worldPosition;
            transform.rotation = rotation;
            Init(sharedDataProvider, id, roomConductor, displayMode, true);
            this.personInfo = personInfo;
            this.characterSetupData = characterSetupData;
            this.runtimeCharacterSetupData = runtimeCharacterSetupData;
            this.actorSettings = actorSettings;
            assignedCursor = null;
            // Every Init creates a new list, so the job queue always starts empty, with room for
            // initialJobsCount entries.
            jobsQueue = new List<IEnumerator>(initialJobsCount);

            // get components
            animator = GetComponent<Animator>();
            // The animator, agent, obstacle, navigation controller and animation router may each
            // be missing. Most later code checks them for null before use.
            navMeshAgent = GetComponent<NavMeshAgent>();
            navMeshObstacle = GetComponent<NavMeshObstacle>();
            navigationController = GetComponent<NavigationController>();
            animationCompleteRouter = GetComponent<AnimationCompleteRouter>();
            bodyController = GetComponent<CharacterBodyController>();
            // The body controller is the only component added when it is absent, because
            // CustomizeCharacter calls it without a null check.
            if (bodyController == null)
            {
                bodyController = gameObject.AddComponent<CharacterBodyController>();
            }


            // Destroy removes these handlers again. OnNavigationUpdate pushes position updates,
            // and OnNavigationComplete ends the current movement with Complete or Failed.
            if (navigationController != null)
            {
                navigationController.onNavigationUpdate += OnNavigationUpdate;
                navigationController.onNavigationComplete += OnNavigationComplete;
            }

            // A portrait copy is built only when a prefab is assigned and the person uses
            // portraits. It gets the same setup data and appearance as the body, so both look
            // alike.
            if (portraitPrefab != null && personInfo.usesPortraits)
            {
                var portraitGameObject = Instantiate(portraitPrefab, Vector3.zero, Quaternion.identity);
                portrait = portraitGameObject.AddComponent<CharacterPortrait>();

                // Materials are replaced only when a policy name is set and the portrait prefab
                // carries a MaterialsReplacement component.
                if (actorSettings.portraitMaterialPolicyName != string.Empty)
                {
                    var materialController = portraitGameObject.GetComponent<MaterialsReplacement>();
                    if (materialController != null)
                    {
                        materialController.ReplaceMaterials(actorSettings.portraitMaterialPolicyName, null);
                    }
                }
                portrait.bodyController.Customize(characterSetupData, runtimeCharacterSetupData, personInfo.appearance);
                // With worldPositionStays false, the portrait keeps the zero position and identity
                // rotation it was created with, now as local values. It therefore sits at the
                // actor's origin facing the same way.
                portrait.transform.SetParent(transform, false);
            }

            // CustomizeCharacter reads personInfo, both setup data objects and the portrait. It
            // runs only after all of them have been assigned above.
            CustomizeCharacter();

			if(animator != null)
            {
				if (animator.runtimeAnimatorController != null)
                {
					// Each actor gets its own copy of the animator controller. Override clips
					// written by SetAnimation in OverrideAnimationClip mode then change only this
					// character and not the shared asset.
					animator.runtimeAnimatorController = Instantiate(animator.runtimeAnimatorController);
				}
			}

            // For persons flagged as training, the agent stays in whatever enabled state the
            // prefab gives it. All others have it switched on here.
            if (!personInfo.isTraining)
            {
                navMeshAgent.enabled = true;			
            }

            // The mask reflects the person state at Init time. StartMovementJob picks it again for
            // every move, so later state changes are still honoured.
            navMeshAgent.areaMask = SelectNavMeshAgentAreaMask();

            // Persons already idle or queued start in an idle animation. Other states keep the
            // animator's default until a job sets an animation.
            if (personInfo.state == PersonState.Idle ||
                personInfo.state == PersonState.InQueue)
            {
                SetIdle();
            }

            // The layer is set last, after the portrait exists, so the portrait's subtree can be
            // left out of the layer change.
            UpdateVisibility();
        }

        public override void Destroy()
        {
            // The cursor is given back first: it goes to its remembered parent, if it has one, and
            // is deactivated before this actor is torn down.
            HideSelectionCursor();
            if (portrait != null)
            {
                GameObject.Destroy(portrait);
                portrait = null;
            }

            personInfo = null;

            // Removing the handlers stops navigation events from calling into this actor after it
            // has been destroyed.
            if (navigationController != null)
            {
                navigationController.onNavigationUpdate -= OnNavigationUpdate;
                navigationController.onNavigationComplete -= OnNavigationComplete;
            }

            base.Destroy();
        }        

        /// <exclude />
        public override void SetSelection(bool selected)
        {
            // Selecting always plays the selection sound. The cursor, the scale ping and the turn
            // toward the camera happen only for Idle or ExerciseComplete. Deselecting hides the
            // cursor in any state.
            if (selected)
            {
                if (personInfo.state == PersonState.Idle ||
                    personInfo.state == PersonState.ExerciseComplete)
                {
                    ShowSelectionCursor();
                    SelectionPingScale();
                    RotateTowardsCamera();
                }
                Sound.instance.VisitorSelect();

            }
            else
            {
                HideSelectionCursor();
            }

            // When an overhead icon exists, it is drawn in front while this actor is selected and
            // goes back when it is deselected.
            if (currentOverheadUIIcon != null)
                currentOverheadUIIcon.frontIcon = selected;
        }

        /// <exclude />
        public override void SetDisplayMode(DisplayMode displayMode)
        {
            // UpdateVisibility runs after the base call, so the layer is recomputed for the new
            // display mode.
            base.SetDisplayMode(displayMode);
            UpdateVisibility();
        }
                
        #endregion

        #region ICharacterActor interface

        // movement related members

        void ICharacterActor.Move(CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete)
        {
            // A move fails at once, with Failed, when there is no agent, no navigation controller,
            // or the provider cannot resolve the destination. Otherwise the destination and its
            // point are stored for Update's tracking of moving targets.
            Vector3 worldPos;
            if (navMeshAgent != null && navigationController != null &&
                sharedDataProvider.GetWorldPositionForDestination(this, destination, out worldPos))
            {
                movementDestination = destination;
                movementWorldPosition = worldPos;
                // The callback is not stored yet. StartMovementJob stores it when the job actually
                // runs, after first reporting UpdatedDestination to any earlier callback.
                QueueJob(StartMovementJob(worldPos, movementSettingsInfo, onMovementComplete));
            }
            else
            {
                // The id passed back is this actor's id, so one listener serving many actors can
                // tell which move failed.
                onMovementComplete?.Invoke(id, MovementResult.Failed);
            }
        }

        void ICharacterActor.StopMovement()
        {
            // Stopped is reported only when navigation was actually running.
            // ReportMovementCompleteResult clears the pending callback, so it is never called a
            // second time.
            if (navMeshAgent != null && navigationController != null && navigationController.enabled)
            {
                navigationController.StopMovement();
                NotifyPositionUpdate();
                ReportMovementCompleteResult(MovementResult.Stopped);
            }
            if (animator != null)
            {
                // Idle is set whenever an animator exists, even if no movement was running. The
                // velocity parameter is zeroed first so that a blended walk falls to rest.
                if (blendAnimations) animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);
                SetIdle();
            }
        }

        void ICharacterActor.ChangeMovementMode(MovementMode mode)
        {
            // A mode change takes effect only during active navigation. The walking clip is
            // switched only if the animator is already in the walking category, so an emote or
            // exercise animation is left alone; the speed changes either way.
            if (navMeshAgent != null && navigationController != null && navigationController.enabled)
            {
                if (animator != null &&
                    IsAnimation(animCategoryWalking))
                {
                    int animationIdx = (int)GetWalkingAnimation(mode, blendAnimations);
                    SetAnimation(animCategoryWalking, animationIdx, 1.0f);
                }


                // GetMovementSpeed clamps the mode's integer value into the movementSpeeds array.
                float movementSpeed = GetMovementSpeed(mode);
                navigationController.SetSpeed(movementSpeed);
            }
        }
        #endregion

        #region Public members

        /// <summary>
        /// Initiates rotation to face the camera.
        /// </summary>
        public void RotateTowardsCamera()
        {
            // This goes through DoLookAt. A positive rotate speed queues the turn behind earlier
            // jobs, while zero snaps at once. Camera.main must be set.
            DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed);
        }
        
        /// <summary>
        /// Triggers the selection ping scale. From the actor settings.
        /// </summary>
        public void SelectionPingScale()
        {
            // Both a non-zero target scale and a positive time are needed. LeanTween then scales
            // the object to the configured scale and back in a single ping-pong loop.
            if (actorSettings.selectionPingScale.magnitude > 0f && actorSettings.selectionPingTime > 0f)
            {
                LeanTween.scale(gameObject, actorSettings.selectionPingScale, 
                    actorSettings.selectionPingTime).setLoopPingPong(1);
            }
        }

        public void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            // The turn is queued before the emote job. With a positive rotate speed the emote
            // starts only after the turn has finished, while a zero speed snaps right away.
            if (rotateTowardsCamera) {
                DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed);
            }
            // How loopCount ends the emote and when onComplete fires is decided in
            // PlayEmoteAnimationJob.
            QueueJob(PlayEmoteAnimationJob(animationId, loopCount, onComplete));
        }

        public void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete)
        {
            // This uses the interaction rotation speed. onComplete runs when the queued turn ends,
            // or at once when no turn is needed or the speed is not positive.
            DoLookAt(worldLookAtPosition, actorSettings.interactionRotationSpeed, onComplete);
        }

        void ICharacterActor.QueueEquipmentExercise(
            int                                 equipmentId,
            IEquipmentInteractionProvider       equipmentInteractionProvider,
            int                                 exerciseTier,
            int                                 exerciseAnimation,
            float                               speed)
        {
            // Start, switch and end jobs share the queue with movement and look-at jobs. They run
            // in the order they were requested and never overlap with another queued job.
            QueueJob(StartEquipmentExerciseJob(equipmentInteractionProvider, equipmentId, exerciseTier, exerciseAnimation, speed));
        }

        void ICharacterActor.QueueSwitchEquipmentExercise(
            IEquipmentInteractionProvider       equipmentInteractionProvider,
            int                                 exerciseTier,
            int                                 exerciseAnimation,                        
            float                               speed)
        {
            // Unlike the start and end jobs, the switch job finds the equipment through
            // personInfo.workoutEquipmentId rather than through an id passed in.
            QueueJob(SwitchEquipmentExerciseJob(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed));
        }

        void ICharacterActor.QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider)
        {
            QueueJob(EndEquipmentExerciseJob(equipmentInteractionProvider, equipmentId));
        }

        /// <summary>
        /// Return the characters portrait.
        /// </summary>
        public virtual CharacterPortrait GetPortrait()
        {
            return portrait;
        }

        Vector3 ICharacterActor.GetNearestWorldPoint(Vector3 position)
        {
            // The interface version uses the agent's own radius as the offset distance.
            return GetNearestWorldPoint(position, navMeshAgent.radius);
        }
        public Vector3 GetNearestWorldPoint(Vector3 position, float customRadius)
        {
            // The result is the point customRadius away from the actor, in the direction of
            // position, as long as position is at least the agent radius away. For example, with
            // the actor at the origin, position at (3,0,4), radius 0.5 and customRadius 1, the
            // distance is 5 and the result is (0.6,0,0.8). A closer position, or no agent, gives
            // the actor's own position.
            Vector3 vector = position - transform.position;
            float magnitude = vector.magnitude;
            if (navMeshAgent != null && magnitude >= navMeshAgent.radius)
            {
                return transform.position + (vector.normalized * customRadius);
            }
            else
            {
                return transform.position;
            }
        }

        void ICharacterActor.UpdateCharacterType(IPersonInfo personInfo)
        {
            // Replacing personInfo re-customizes the body and portrait at once. The layer and area
            // mask are not recomputed here; later moves and visibility updates read the new state.
            this.personInfo = personInfo;
            CustomizeCharacter();
        }

        void ICharacterActor.UpdateAppearance()
        {
            CustomizeCharacter();
        }
        void ICharacterActor.TransferToRoom(RoomConductor roomConductor)
        {
            // SetParent keeps the world position, but the room-local position changes. Listeners
            // are therefore told the coordinates in the new room.
            if (this.roomConductor != roomConductor)
            {
                this.roomConductor = roomConductor;
                transform.SetParent(roomConductor.roomObject.transform);
                NotifyPositionUpdate();
            }
        }
        #endregion

        #region Private members

        private static CharacterSetupData.AnimationsSetupData GetAnimationSetupData(CharacterSetupData characterSetupData, string category, out int runtimeCategoryIdx)
        {
            // This is a linear search by category name, and the first match wins. Its index is
            // returned as runtimeCategoryIdx, which also indexes
            // runtimeCharacterSetupData.animations. An unknown name gives null and -1.
            for (int i = 0; i < characterSetupData.animationsSetup.Length; i++)
            {
                if (characterSetupData.animationsSetup[i].name == category)
                {
                    runtimeCategoryIdx = i;
                    return characterSetupData.animationsSetup[i];
                }
            }
            runtimeCategoryIdx = -1;
            return null;
        }

        private AnimationClip SelectAnimationClip(int runtimeCategoryIdx, int animationIdx)
        {
            // From SetAnimation this index is never -1, because a null setup returns before this
            // is called. The clip index must be in range and its slot filled, otherwise null comes
            // back and the override slot is left unchanged.
            if (runtimeCategoryIdx < runtimeCharacterSetupData.animations.Length &&
                runtimeCharacterSetupData.animations[runtimeCategoryIdx] != null)
            {
                var clips = runtimeCharacterSetupData.animations[runtimeCategoryIdx];
                if (animationIdx >= 0 && animationIdx < clips.Length && clips[animationIdx] != null)
                {
                    return clips[animationIdx];
                }
            }
            return null;
        }

        private void CustomizeCharacter()
        {
            // The body and the portrait get identical inputs, so the portrait always matches the
            // character's current appearance.
            bodyController.Customize(characterSetupData, runtimeCharacterSetupData, personInfo.appearance);
            if(portrait != null)
            {
                portrait.bodyController.Customize(characterSetupData, runtimeCharacterSetupData, personInfo.appearance);
            }
        }

        private void UpdateVisibility()
        {            
            // Persons queued, idle or leaving stay on their original layer whatever the display
            // mode is. Otherwise Enabled keeps the original layer and any other mode moves the
            // actor to the layer named "Hidden". With no personInfo, only the display mode
            // decides.
            var currentLayer = (personInfo != null && (personInfo.state == PersonState.InQueue || personInfo.state == PersonState.Idle || personInfo.state == PersonState.Leaving)) ? originalLayer : (displayMode == DisplayMode.Enabled ? originalLayer : LayerMask.NameToLayer("Hidden"));
            gameObject.layer = currentLayer;
            
            // Each direct child is changed recursively, except the portrait's subtree, which keeps
            // its own layer.
            foreach (Transform t in transform)
            {
                if (portrait == null || !ReferenceEquals(t, portrait.transform))
                {
                    t.SetLayerRecursive(currentLayer);
                }                
            }
        }

        /// <summary>
        /// Sets the animation drom the specified category and animation idx w/ the specified speed.
        /// </summary>
        private int SetAnimation(string categoryName, int animationIdx, float speed)
        {
            // This only logs: a non-walking animation set while the agent follows a path is still
            // applied below.
            if (navMeshAgent != null && navMeshAgent.enabled && navMeshAgent.hasPath && categoryName != animCategoryWalking)
            {
                Debug.LogWarningFormat(
                    "CharacterActor.SetAnimation: NavMeshAgent is active when you're trying to set animation! Actor: {0} ({1}), GO: '{2}', Category: '{3}', AnimationIdx: {4}.",
                    id,
                    personInfo.name,
                    gameObject.name,
                    categoryName,
                    animationIdx);
            }
            // The return value is the category's index in the setup array, or -1 when there is no
            // animator or the category is unknown.
            if (animator == null)
                return -1;
            int runtimeCategoryIdx;
            var anims = GetAnimationSetupData(characterSetupData, categoryName, out runtimeCategoryIdx);
            if (anims == null)
                return runtimeCategoryIdx;

            // Speed is applied even when the requested clip is already playing, so a repeated call
            // can change just the playback rate.
            animator.speed = speed;
            int currentAnimCategoryValue = animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash);
            int currentAnimIdx = animator.GetInteger(runtimeCharacterSetupData.animationSelectorParameterHash);
            // The same category value and the same selector index mean there is nothing to switch.
            // A repeated SetIdle, which always passes -1, is therefore a no-op apart from speed.
            if (currentAnimCategoryValue == anims.categoryParameterValue &&
                currentAnimIdx == animationIdx)
            {
                return runtimeCategoryIdx;
            }

            // IgnoreCategory leaves the animator parameters untouched. OverrideAnimationClip swaps
            // a named clip before writing the parameters. SetSelectorParameterIndex only writes
            // the category and selector values.
            switch (anims.mode)
            {
                case CharacterSetupData.AnimationsSetupData.Mode.IgnoreCategory:
                    break;

                case CharacterSetupData.AnimationsSetupData.Mode.OverrideAnimationClip:
                    // Without an override clip name this mode does nothing beyond setting the
                    // speed.
                    if (anims.overrideClipName.Length > 0)
                    {
                        var overrideController = animator.runtimeAnimatorController as AnimatorOverrideController;
                        if (overrideController != null)
                        {
                            var clip = SelectAnimationClip(runtimeCategoryIdx, animationIdx);
                            if (clip != null)
                            {
                                // The chosen clip is written into this actor's copied override
                                // controller. Rebind then makes the animator pick up the new clip
                                // binding.
                                overrideController[anims.overrideClipName] = clip;
                                animator.Rebind();
                            }
                        }
                        // Within the same category the new clip sits in the same overridden slot,
                        // so the force-switch trigger is set to make the animator replay it. When
                        // coming from another category, the category change drives the transition
                        // and the trigger is cleared so it is not left pending.
                        if (currentAnimCategoryValue == anims.categoryParameterValue)
                        {
                            animator.SetTrigger(runtimeCharacterSetupData.animationForceSwitchParameterHash);
                        }
                        else
                        {
                            animator.ResetTrigger(runtimeCharacterSetupData.animationForceSwitchParameterHash);
                        }

                        animator.SetInteger(runtimeCharacterSetupData.animationCategoryParameterHash, anims.categoryParameterValue);
                        animator.SetInteger(runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
                    }
                    break;

                case CharacterSetupData.AnimationsSetupData.Mode.SetSelectorParameterIndex:
                    animator.SetInteger(runtimeCharacterSetupData.animationCategoryParameterHash, anims.categoryParameterValue);
                    animator.SetInteger(runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
                    break;
            }

			return runtimeCategoryIdx;
        }

        /// <summary>
        /// Returns true if the actor is currently doing an animation from the specified category.
        /// </summary>
        private bool IsAnimation(string categoryName)
        {
            // Only the category parameter is compared, so any clip of that category counts as a
            // match.
            if (animator != null)
            {
                int runtimeCategoryIdx;
                var anims = GetAnimationSetupData(characterSetupData, categoryName, out runtimeCategoryIdx);
                if (anims == null)
                    return false;
                return animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash) == anims.categoryParameterValue;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the actor is currently doing the animation from category index and animation index.
        /// </summary>
        private bool IsAnimation(string categoryName, int animationIdx)
        {
            // Both the category value and the selector index must match the animator's current
            // integers.
            if (animator != null)
            {
                int runtimeCategoryIdx;
                var anims = GetAnimationSetupData(characterSetupData, categoryName, out runtimeCategoryIdx);
                if (anims == null)
                    return false;

                return animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash) == anims.categoryParameterValue &&
                       animator.GetInteger(runtimeCharacterSetupData.animationSelectorParameterHash) == animationIdx;
            }
            return false;
        }
        /// <summary>
        /// Returns true if the actor is currently doing the animation from category index and animation index.
        /// </summary>
        private bool IsAnimation(int categoryIdx, int animationIdx)
        {
            if (animator != null)
            {
                // This overload takes the setup array index directly, as returned by
                // GetAnimationSetupData. An index out of range gives false.
                if (categoryIdx >= 0 && categoryIdx < characterSetupData.animationsSetup.Length)
                {      
                    var anims = characterSetupData.animationsSetup[categoryIdx];
                    return animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash) == anims.categoryParameterValue &&
                           animator.GetInteger(runtimeCharacterSetupData.animationSelectorParameterHash) == animationIdx;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the actor to conduct an idle animation, depending on if they're completed the exercise or not.
        /// </summary>
        private void SetIdle()
        {
            // useExtendedIdleAnimation chooses IdleComplete over IdlePassive. Selector -1 means
            // that, in override mode, SelectAnimationClip finds no clip and only the parameters
            // change.
            var isComplete = personInfo.useExtendedIdleAnimation;
            SetAnimation(isComplete ? animCategoryIdleComplete : animCategoryIdlePassive, -1, 1.0f);
        }

        /// <summary>
        /// ReportMovementCompleteResults the on movement complete for the script also making sure that the onMovementComplete system is assigned to null before callback is made.
        /// </summary>
        /// <param name="result">Result.</param>
        /// <param name="newOnMovementComplete">New on movement complete.</param>
        private void ReportMovementCompleteResult(MovementResult result, Action<int, MovementResult> newOnMovementComplete = null)
        {
            // The field is cleared before the invoke, so code called from the callback sees no
            // pending callback. The same callback therefore cannot be reported twice.
            var pendingCallback = onMovementComplete;
            onMovementComplete = null;
            pendingCallback?.Invoke(id, result);
            // The extra callback gets the same result. Callers use it when a new request is
            // answered at once instead of being stored.
            newOnMovementComplete?.Invoke(id, result);
        }

        #endregion

        #region Jobs

        private void QueueJob(IEnumerator jobCoroutine)
        {
            // The head of the list is the running job. A coroutine starts only when the list grows
            // from empty to one entry; later jobs wait until JobWrapper finishes the head.
            jobsQueue.Add(jobCoroutine);

            if (jobsQueue.Count == 1)
            {
                StartCoroutine(JobWrapper(jobsQueue[0]));
            }
        }

        private IEnumerator JobWrapper(IEnumerator jobCoroutine)
        {
            // The job is stepped by hand and its yields are passed through, so WaitUntil and
            // similar yields still work. Once the job ends, the wrapper can pop it and start the
            // next.
            while (jobCoroutine.MoveNext())
            {
                yield return jobCoroutine.Current;
            }

            // The finished head is removed, and the new head, if there is one, starts in a fresh
            // coroutine. This keeps exactly one job running at a time.
            if (jobsQueue.Count > 0)
            {
                jobsQueue.RemoveAt(0);
                if (jobsQueue.Count > 0)
                    StartCoroutine(JobWrapper(jobsQueue[0]));
            }              
        }

        private IEnumerator LookAtJob(float time, Vector3 eulerAngles, Action onComplete)
        {
            // The job waits one frame before tweening, like the other jobs.
            yield return null;

            // The job ends when LeanTween no longer reports this tween id, and only then calls
            // onComplete.
            var id = LeanTween.rotate(gameObject, eulerAngles, time).id;
            yield return new WaitUntil(() => !LeanTween.isTweening(id));
            onComplete?.Invoke();         
        }

        private IEnumerator StartEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId, int exerciseTier, int exerciseAnimation, float speed)
        {
            yield return null; // this is necessary to avoid trigger actions firing off too fast and character's position updating immediately after travel to their assigned location

            // pre-exercise action

            if (navMeshAgent != null)
            {
                // While exercising, the agent is off and the obstacle is on. The disabled agent no
                // longer drives the transform, and other agents treat the character as an
                // obstacle.
                navMeshAgent.enabled = false;                
            }

            if (navMeshObstacle != null)
            {
                navMeshObstacle.enabled = true;
            }

            // the character transition to exercise approach-point, if not already there
            var actor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (actor != null)
            {
                // The tier's approach point closest to the current position is used. The actor
                // tweens or snaps to it only if its position or rotation differs by more than
                // Mathf.Epsilon.
                var navPoint = actor.GetClosestApproachingPoint(transform.position, exerciseTier);

                // move and rotate to the exercise approach position
                if ((navPoint.position - transform.position).sqrMagnitude > Mathf.Epsilon ||
                    Quaternion.Angle(navPoint.rotation, transform.rotation) > Mathf.Epsilon)
                {
                    // A positive exerciseApproachTransitionTime tweens position and rotation
                    // together. Zero or negative snaps both at once.
                    if (characterSetupData.exerciseApproachTransitionTime > 0f)
                    {
                        var movementTweenId = LeanTween.move(gameObject, navPoint.position, characterSetupData.exerciseApproachTransitionTime).id;
                        var rotationTweenId = LeanTween.rotate(gameObject, navPoint.rotation.eulerAngles, characterSetupData.exerciseApproachTransitionTime).id;

                        // The job waits until both the movement tween and the rotation tween have
                        // ended.
                        while (LeanTween.isTweening(movementTweenId) || LeanTween.isTweening(rotationTweenId))
                        {
                            yield return new WaitWhile(() => (LeanTween.isTweening(movementTweenId) || LeanTween.isTweening(rotationTweenId)));
                        }
                    }
                    else
                    {
                        transform.position = navPoint.position;
                        transform.rotation = navPoint.rotation;
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("CharacterActor.StartEquipmentExerciseJob: Equipment actor with id {0} not found! Cannot start exercise.", equipmentId);
            }
            
            // start actual exercise

            var equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipmentActor != null)
            {
                // The shadow is hidden while exercising, and EndEquipmentExerciseJob turns it back
                // on.
                if (shadowRenderer != null)
                {
                    shadowRenderer.gameObject.SetActive(false);
                }

                // The exercise animation starts before the actor moves onto the working point, so
                // the character already plays it while sliding into place.
                var workingPoint = equipmentActor.StartUsingEquipment(transform, exerciseTier);                
                SetAnimation(animCategoryEquipment, exerciseAnimation, speed);
                // Events are redirected to the equipment's object until EndEquipmentExerciseJob
                // sets this back to null.
                eventRedirectionTarget = equipmentActor.gameObject;

                // now setup the exercise position and rotation

                if ((workingPoint.position - transform.position).sqrMagnitude > Mathf.Epsilon ||
                    Quaternion.Angle(workingPoint.rotation, transform.rotation) > Mathf.Epsilon)
                {
                    // A tween id of 0 means no tween was started. A negative transition time
                    // neither tweens nor snaps, so that part of the pose stays as it is.
                    int movementTweenId = 0;
                    if (workingPoint.movementTransitionTime > 0f)
                    {
                        movementTweenId = LeanTween.move(gameObject, workingPoint.position, workingPoint.movementTransitionTime).id;
                    }
                    else if (workingPoint.movementTransitionTime == 0f)
                    {
                        transform.position = workingPoint.position;
                    }

                    int rotationTweenId = 0;
                    if (workingPoint.rotationTransitionTime > 0f)
                    {
                        var originalRotation = transform.rotation;
                        // The rotation is interpolated from the rotation captured at the start,
                        // using a LeanTween value from 0 to 1 and LerpUnclamped, rather than
                        // LeanTween.rotate.
                        rotationTweenId = LeanTween.value(gameObject, 0f, 1f, workingPoint.rotationTransitionTime).setOnUpdate(x =>
                        {
                            transform.rotation = Quaternion.LerpUnclamped(originalRotation, workingPoint.rotation, x);
                        }).id;
                    }
                    else if (workingPoint.rotationTransitionTime == 0f)
                    {
                        transform.rotation = workingPoint.rotation;
                    }

                    if (movementTweenId != 0 || rotationTweenId != 0)
                    {
                        // The job waits only on tweens that were actually started; a snapped part
                        // needs no wait.
                        yield return new WaitUntil(() => (movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) &&
                                                         (rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId)));
                    }
                }

            }
            else
            {
                Debug.LogErrorFormat("Equipment actor with id {0} not found! Cannot start exercise.", equipmentId);
            }
        }

        private IEnumerator SwitchEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed)
        {
            yield return null; // this is necessary to avoid trigger actions firing off too fast and character's position updating immediately after travel to their assigned location

            // The equipment comes from the person's current workout equipment id; the working
            // point and animation are then set as in the start job.
            var equipmentActor = equipmentInteractionProvider.GetEquipmentActor(personInfo.workoutEquipmentId);
            if (equipmentActor != null)
            {
                var workingPoint = equipmentActor.StartUsingEquipment(transform, exerciseTier);
                SetAnimation(animCategoryEquipment, exerciseAnimation, speed);
                // now setup the exercise position and rotation

                if ((workingPoint.position - transform.position).sqrMagnitude > Mathf.Epsilon ||
                    Quaternion.Angle(workingPoint.rotation, transform.rotation) > Mathf.Epsilon)
                {
                    // The same rules apply as in the start job: a positive time tweens, zero
                    // snaps, and a negative time leaves that part of the pose unchanged.
                    int movementTweenId = 0;
                    if (workingPoint.movementTransitionTime > 0f)
                    {
                        movementTweenId = LeanTween.move(gameObject, workingPoint.position, workingPoint.movementTransitionTime).id;
                    }
                    else if (workingPoint.movementTransitionTime == 0f)
                    {
                        transform.position = workingPoint.position;
                    }

                    int rotationTweenId = 0;
                    if (workingPoint.rotationTransitionTime > 0f)
                    {
                        var originalRotation = transform.rotation;
                        rotationTweenId = LeanTween.value(gameObject, 0f, 1f, workingPoint.rotationTransitionTime).setOnUpdate(x =>
                        {
                            transform.rotation = Quaternion.LerpUnclamped(originalRotation, workingPoint.rotation, x);
                        }).id;
                    }
                    else if (workingPoint.rotationTransitionTime == 0f)
                    {
                        transform.rotation = workingPoint.rotation;
                    }

                    if (movementTweenId != 0 || rotationTweenId != 0)
                    {
                        // The switch job ends only after any started movement or rotation tween
                        // has finished.
                        yield return new WaitUntil(() => (movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) &&
                                                         (rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId)));
                    }
                }

            }
            else
            {
                Debug.LogErrorFormat("Equipment actor with id {0} not found! Cannot switch exercise.", personInfo.workoutEquipmentId);
            }
        }
		
        private IEnumerator EndEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId)
        {
            yield return null; // this is necessary to avoid trigger actions firing off too fast and character's position updating immediately after travel to their assigned location

            // end exercise actions

            NavigationPoint navPoint;
            var equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipmentActor != null)
            {
                // The shadow that was hidden when the exercise started is restored.
                if (shadowRenderer != null)
                {
                    shadowRenderer.gameObject.SetActive(true);
                }

                // The equipment is released before the event redirection and the obstacle are
                // cleared.
                equipmentActor.StopUsingEquipment();

                eventRedirectionTarget = null;

                if (navMeshObstacle != null)
                {
                    navMeshObstacle.enabled = false;
                }

                SetIdle(); // in case the exercise animation doesn't have exit state (i.e. isn't looped)                                    

                // The leaving point is chosen relative to where the character sits on the
                // equipment.
                navPoint = equipmentActor.GetLeavingPoint(transform.position);
                equipmentActor = null;
               
                // move and rotate to the desired position
                if ((navPoint.position - transform.position).sqrMagnitude > Mathf.Epsilon ||
                    Quaternion.Angle(navPoint.rotation, transform.rotation) > Mathf.Epsilon)
                {
                    // Leaving uses the same tween, snap or keep rules as entering, with the
                    // leaving point's own transition times.
                    int movementTweenId = 0;
                    if (navPoint.movementTransitionTime > 0f)
                    {
                        movementTweenId = LeanTween.move(gameObject, navPoint.position, navPoint.movementTransitionTime).id;
                    }
                    else if (navPoint.movementTransitionTime == 0f)
                    {
                        transform.position = navPoint.position;
                    }

                    int rotationTweenId = 0;
                    if (navPoint.rotationTransitionTime > 0f)
                    {
                        var originalRotation = transform.rotation;
                        rotationTweenId = LeanTween.value(gameObject, 0f, 1f, navPoint.rotationTransitionTime).setOnUpdate(x =>
                        {
                            transform.rotation = Quaternion.LerpUnclamped(originalRotation, navPoint.rotation, x);
                        }).id;

                    }
                    else if (navPoint.rotationTransitionTime == 0f)
                    {
                        transform.rotation = navPoint.rotation;
                    }

                    if (movementTweenId != 0 || rotationTweenId != 0)
                    { 
                        yield return new WaitUntil(() => (movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) &&
                                                         (rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId)));
                    }
                }

                // The agent is re-enabled only after layer 0 has left any transition, which
                // includes the transition into the idle animation set above.
                while (animator.IsInTransition(0))
                {
                    yield return new WaitUntil(() => !animator.IsInTransition(0));
                }

                if (navMeshAgent != null)
                {
                    navMeshAgent.enabled = true;
                }
            }
            else
            {
                Debug.LogErrorFormat("CharacterActor.EndEquipmentExerciseJob: Equipment actor with id {0} not found! Cannot end exercise.", equipmentId);
            }
        }

        private IEnumerator StartMovementJob(Vector3 targetWorldPos, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete)
        {
            yield return null; // this is here to ensure that our sudden changes to animation and NavMeshAgent will not make mayhem

            var diff = targetWorldPos - transform.position;
            var areaMask = SelectNavMeshAgentAreaMask();
            NavMeshPath path = null;

            // A target within the larger of the stopping distance and Mathf.Epsilon counts as
            // reached. For example, with a stopping distance of 0.2, a target 0.1 away computes no
            // path.
            if (diff.magnitude > System.Math.Max(navMeshAgent.stoppingDistance, Mathf.Epsilon))
            {
                // The path is computed with the area mask chosen for the person's state at the
                // moment the job runs.
                if (navigationController.CalculatePath(targetWorldPos, areaMask, ref path))
                {
                    if(animator != null)
                    {
                        var animationIdx = (int)GetWalkingAnimation(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations);
                        SetAnimation(animCategoryWalking, animationIdx, 1.0f);
                    }


                    var movementSpeed = GetMovementSpeed(movementSettingsInfo.mode);
                    // blendAnimations is stored for Update, StopMovement and OnNavigationComplete,
                    // which read it to drive or zero the velocity parameter.
                    blendAnimations = movementSettingsInfo.blendAnimations;

                    navigationController.NavigateTo(path, movementSpeed, movementSettingsInfo.priorityDelta, areaMask);

                    // Any previous callback receives UpdatedDestination, and the new one is stored
                    // before the turn to receive the final result from OnNavigationComplete or
                    // StopMovement, also when a short move ends while the character still turns.
                    ReportMovementCompleteResult(MovementResult.UpdatedDestination);
                    this.onMovementComplete = onMovementComplete;
                    // The agent is already navigating; while a tween turns the body toward
                    // steeringTarget, the agent's own rotation updates are off. The turn time is
                    // the angle divided by moveStartRotationSpeed, for example 90 degrees at 180
                    // per second gives 0.5 seconds.
                    if (actorSettings.moveStartRotationSpeed > 0f)
                    {
                        var walkingDirection = (navMeshAgent.steeringTarget - transform.position).normalized;
                        walkingDirection.y = 0f;
                        if (walkingDirection != Vector3.zero)
                        {
                            var lookAtRotation = Quaternion.LookRotation(walkingDirection);
                            var angleToSegmentPos = Quaternion.Angle(lookAtRotation, transform.rotation);
                            if (angleToSegmentPos > 0f)
                            {
                                var tweenId = LeanTween.rotate(gameObject, lookAtRotation.eulerAngles, 1f / actorSettings.moveStartRotationSpeed * angleToSegmentPos).id;
                                navMeshAgent.updateRotation = false;
                                while (LeanTween.isTweening(tweenId))
                                {
                                    yield return new WaitWhile(() => LeanTween.isTweening(tweenId));
                                }
                                navMeshAgent.updateRotation = true;
                            }
                        }
                    }
                }
                else
                {
                    // If no path is found but navigation is still running an earlier move, the new
                    // callback waits for that move's result. With navigation idle, both the
                    // earlier and the new callback get Failed.
                    if (navigationController.enabled)
                    {
                        ReportMovementCompleteResult(MovementResult.UpdatedDestination);
                        this.onMovementComplete = onMovementComplete;                        
                    }
                    else
                    {
                        ReportMovementCompleteResult(MovementResult.Failed, onMovementComplete);
                    }
                }
            }
            else
            {
                // When the target is already reached, the same split applies: while navigation
                // runs, the new callback waits for it; otherwise both callbacks get Complete at
                // once.
                if (navigationController.enabled)
                {
                    ReportMovementCompleteResult(MovementResult.UpdatedDestination);
                    this.onMovementComplete = onMovementComplete;
                }
                else
                {
                    ReportMovementCompleteResult(MovementResult.Complete, onMovementComplete);
                }
            }
        }

        private IEnumerator PlayEmoteAnimationJob(AnimationSocial animationId, int loopCount, Action onComplete)
        {
            // The job waits one frame, then waits for the animator to finish the transition into
            // the emote.
            yield return null;
            if (animator != null)
            {
                SetAnimation(animCategorySocial, (int)animationId, 1f);
                yield return new WaitUntil(() => !animator.IsInTransition(0));

                // With no router, or a negative loopCount, onComplete fires as soon as the emote
                // is entered, and the emote keeps playing. Otherwise a loopCount of 0 ends on the
                // first completion event, and 3 ends once an event reports loop 3 or more.
                if (animationCompleteRouter != null && loopCount >= 0)
                {
                    bool finished = false;
                    UnityEngine.Events.UnityAction<int> action = null;
                    // The lambda is kept in action so that exactly this listener can be removed
                    // after the wait.
                    animationCompleteRouter.animationCompleteEvent.AddListener(action = (currentLoop) => {
                        if (loopCount == 0 || currentLoop >= loopCount)
                            finished = true;
                    });
                    yield return new WaitUntil(() => finished);
                    animationCompleteRouter.animationCompleteEvent.RemoveListener(action);

                    SetIdle();
                    yield return new WaitUntil(() => !animator.IsInTransition(0));
                    onComplete?.Invoke();
                }
                else
                {
                    onComplete?.Invoke();
                }
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        #endregion

        #region NavigationController events

        private void OnNavigationUpdate()
        {
            // Every navigation update publishes the rounded room coordinates and yaw.
            NotifyPositionUpdate();
        }

        private void OnNavigationComplete(bool result)
        {
            // On arrival the velocity is zeroed and idle is set before the pending callback gets
            // Complete for success or Failed otherwise.
            if (animator != null)
            {
                if (blendAnimations) animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);
                SetIdle();
            }

            NotifyPositionUpdate();
            ReportMovementCompleteResult(result ? MovementResult.Complete : MovementResult.Failed);
        }

        #endregion

        #region UI interaction

        private void ShowSelectionCursor()
        {
            // At most one cursor is held at a time. If the provider returns none for this cursor
            // type, nothing is shown.
            if (assignedCursor == null)
            {
                var cursor = sharedDataProvider.GetCursorObject(cursorType);
                if (cursor != null)
                {
                    cursor.transform.SetParent(transform, false);
                    cursor.SetActive(true);
                    assignedCursor = cursor;
                }
            }
        }

        #endregion

        #region Virtual members

        /// <summary>
        /// Notifies the position update for any system registered to the onCharacterActorPositionUpdated update for this script.
        /// </summary>
        private void NotifyPositionUpdate()
        {
            // Coordinates are computed only when someone is subscribed. They come from the local
            // position, rounded by the room's mapper, together with the local yaw.
            if (onCharacterActorPositionUpdated != null)
            {
                var coords = roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(transform.localPosition);
                var eulerY = transform.localRotation.eulerAngles.y;
                onCharacterActorPositionUpdated(id, coords, eulerY);
            }
        }

        private int SelectNavMeshAgentAreaMask()
        {
            // Persons queued, idle or leaving use transferAreaMask; every other state uses
            // normalWalkAreaMask.
            return (personInfo.state == PersonState.InQueue ||
                    personInfo.state == PersonState.Idle ||
                    personInfo.state == PersonState.Leaving) ? runtimeCharacterSetupData.transferAreaMask : runtimeCharacterSetupData.normalWalkAreaMask;
        }

        /// <summary>
        /// Hides the selection cursor if this script has one assigned to it.
        /// </summary>
        private void HideSelectionCursor()
        {
            if (assignedCursor != null)
            {
                // If the cursor remembers a parent, it is put back under it, with false passed to
                // ResetParent, before being deactivated and released.
                var rememberParent = assignedCursor.GetComponent<RememberParent>();
                if (rememberParent != null)
                    rememberParent.ResetParent(false);
                assignedCursor.SetActive(false);
                assignedCursor = null;
            }
        }

        #endregion

        private void DoLookAt(Vector3 worldLookAtPosition, float rotationSpeed, Action onComplete = null)
        {
            // Only the horizontal direction counts. A positive speed queues a LookAtJob lasting
            // the angle divided by the speed, for example 45 degrees at 90 per second gives 0.5
            // seconds. Zero or less snaps at once, and a target straight above or at the same spot
            // just calls onComplete.
            var direction = worldLookAtPosition - transform.position;
            direction.y = 0f;
            if (direction != Vector3.zero)
            {
                direction.Normalize();

                Quaternion rotation = Quaternion.LookRotation(direction);
                if (rotationSpeed > 0f)
                {
                    var angle = Quaternion.Angle(rotation, transform.rotation);
                    if (angle > 0f)
                    {
                        var time = 1f / rotationSpeed * angle;
                        QueueJob(LookAtJob(time, rotation.eulerAngles, onComplete));
                    }
                    else
                    {
                        // already oriented correctly
                        onComplete?.Invoke();
                    }
                }
                else
                {
                    transform.rotation = rotation;
                    onComplete?.Invoke();
                }
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        private static AnimationWalking GetWalkingAnimation(MovementMode mode, bool blendAnimations)
        {
            // With blending, Auto is always used and the animator picks the gait from velocity.
            // Otherwise the mode maps to a fixed clip, and any other mode falls back to Auto. The
            // enum value becomes the selector index.
            if (blendAnimations)
            {
                return AnimationWalking.Auto;
            }
            else
            {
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
        }

        private float GetMovementSpeed(MovementMode mode)
        {
            // The mode's integer value is clamped into the array. For example, with three speeds a
            // mode value of 5 uses index 2, and a negative value uses index 0. At least one speed
            // must be configured.
            var speedIdx = System.Math.Min(actorSettings.movementSpeeds.Length-1, System.Math.Max(0, (int)mode));
            return actorSettings.movementSpeeds[speedIdx];
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to these methods are removed from builds
        /// that do not define UNITY_EDITOR.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void DebugLogIfSelectedInEditor(string label)
        {
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void DebugLogIfSelectedInEditor(string label, string format, params object[] args)
        {
        }        
    }
}
