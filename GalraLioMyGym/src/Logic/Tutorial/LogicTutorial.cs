/*
 * Drives the tutorial. LogicTutorial keeps the ids of finished tutorials in its save data, builds
 * the pending sequences when the game starts, and runs one at a time through the scenario runner,
 * blocking HUD and saving when a sequence asks. Completing it records the id, schedules a save and
 * picks the next needed sequence. TutorSequenceBase walks an ordered list of TutorStepLogic steps,
 * advancing whenever a step reports completion. Each step is assembled from chained builder calls
 * that register start actions, finish actions, subscriptions and Until conditions, which a
 * coroutine runs once the step starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Logic;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;
using UnityEngine.Events;
using Logic.FacadesBase;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Logic.Tutorial
{
    public class LogicTutorial : LogicComponent<PresentationTutorial, LogicTutorial>, IPersistent<TutorialSaveModel>
    {
        public PresentationTutorial Presenter => presenter;

        [Inject]
        public GameStarted GameStarted { get; set; }
        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject]
        public Core.Game Game { get; set; }
        [Inject]
        public ITutorialsProvider TutorialsProvider { get; set; }
        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }
        [Inject]
        public ForceTutorialStart ForceTutorialStart { get; set; }
        [Inject]
        public OnTutorialFinished OnTutorialFinished { private get; set; }
        
        [Inject]
        public TutorialStateProvider TutorialStateProvider { get; set; }

        /// <summary>
        /// Base sequences owned here. CleanUp calls OnDestroy on each of them, and
        /// ClearFinishedTutorials drops any whose ID is already in the finished list.
        /// </summary>
        private List<TutorSequenceBase> sequences = new List<TutorSequenceBase>(32);

        /// <summary>
        /// Holds the finished tutorial ids. Deserialize replaces it with the loaded object, and
        /// Serialize returns the field itself.
        /// </summary>
        private TutorialSaveModel savedData = new TutorialSaveModel();

        private int saveBlockersCount = 0;
        private int hudBlockersCount = 0;


        [PostConstruct]
        public void PostConstruct()
        {
            // Registers this instance with the state provider once injection is done, so other
            // code can reach it there.
            TutorialStateProvider.LogicTutorial = this;
        }

        protected override void CleanUp()
        {
            // Each sequence is destroyed before the list is cleared, so started steps can still
            // run their unsubscribe actions.
            sequences.ForEach(i => i.OnDestroy());
            sequences.Clear();
        }

        public bool ForceBlockTutorialsStart { get; set; }

        public Priority LoadPriority => Priority.Tutorial;
        private bool saveLoaded = false;
        private bool initialStartComplete = false;
        /// <summary>
        /// Sequences still pending for this session. It is rebuilt in OnGameStarted, and a sequence
        /// leaves it when it is completed.
        /// </summary>
        private List<TutorialSequence> tutSequences = new List<TutorialSequence>();
        private bool isInitialStart;
        /// <summary>
        /// The sequence last started by StartTutorial. It is null when none is running and is
        /// cleared by CompleteCurrentTutorial.
        /// </summary>
        private TutorialSequence currentTutorial;

        /// <summary>
        /// A current tutorial that is not blocking makes this false.
        /// </summary>
        public bool IsAnyTutorialRunning => currentTutorial != null && currentTutorial.IsBlocking;
        public bool IsTutorialRunning<T>()
        {
            // False when no tutorial is current, since a null reference never matches the type
            // test.
            return currentTutorial is T;
        }
        public bool IsTutorialFinished<T>() where T : TutorialSequence
        {
            // A throwaway instance is built only to read its Id. T needs a public parameterless
            // constructor, or Activator throws.
            var tutor = (TutorialSequence)Activator.CreateInstance(typeof(T));
            
            return savedData.FinishedTutorials.Any(s => s == tutor.Id);
        }

        public bool TutorialsEnabled => !LocalDebugData.NoTutorialsMode;

        public void StartNeededSequences()
        {
            if (!TutorialsEnabled) return;
            
            // Picks the highest Priority among needed sequences. For example, needed sequences
            // with priorities 2, 5 and 5 give the first of the two with 5 in list order, because
            // OrderByDescending keeps the original order for ties.
            var currentSeq = tutSequences.Where(s => s.IsNeeded).OrderByDescending(sequence => sequence.Priority).FirstOrDefault();
            if (currentSeq != null)
            {
                StartTutorial(currentSeq.Id);
            }
        }

        public override void OnGameStarted(GameStartedData startedData)
        {
            base.OnGameStarted(startedData);
            isInitialStart = startedData.IsInitialSave;
            // Keeps only sequences that are not yet finished and are available in the current game
            // mode.
            tutSequences = TutorialsProvider.GetTutorialSequences().Where(sequence => !savedData.FinishedTutorials.Contains(sequence.Id))
                .Where(sequence => sequence.IsAvailableOn(Game.Mode)).ToList();
            foreach (var seq in tutSequences)
            {
                // Injection runs before Init, so Init already sees the injected properties.
                Binder.injector.Inject(seq, false);
            }

            // Sequences whose Init returns false are dropped and can never be started this
            // session.
            tutSequences = tutSequences.Where(sequence => sequence.Init()).ToList();

            // Lets other code start a sequence by id through the signal. An id that is not in
            // tutSequences makes StartTutorial throw.
            ForceTutorialStart.AddListener(StartTutorial);
            ClearFinishedTutorials();
        }

        private void StartTutorial(string id)
        {
            // Only pending sequences can be found. A finished or filtered-out id ends in the
            // exception below.
            TutorialSequence tut = tutSequences.FirstOrDefault(sequence => sequence.Id == id);
            if (tut == null)
            {
                throw new Exception(string.Format("Can not fnd tutorial '{0}'", id));
            }

            // The HUD is hidden before the run starts. CompleteCurrentTutorial shows it again only
            // for a sequence with the same flag.
            if (tut.BlockHud)
            {
                Presenter.SetHudState(false);
            }

            if (tut.NeedBlockGameSave)
            {
                // Saving is turned off under the Tutorial context. It is turned back on at
                // completion only if the game is then in main mode.
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Tutorial);
            }

            ScenarioRunner.Run(tut);

            // currentTutorial is set only after Run returns.
            currentTutorial = tut;
        }

        public void CompleteCurrentTutorial()
        {
            // Precondition: a tutorial must be current, or every access to currentTutorial here
            // throws.
            ScenarioRunner.Stop(currentTutorial.Id);

            if (currentTutorial.NeedBlockGameSave && Game.IsInMainMode)
            {
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled,  SaveBlockingContext.Tutorial);
            }

            if (currentTutorial.BlockHud)
            {
                Presenter.SetHudState(true);
            }

            // The id is recorded before the save is scheduled, so the saved data lists this
            // tutorial as finished.
            savedData.FinishedTutorials.Add(currentTutorial.Id);
            tutSequences.Remove(currentTutorial);
            // Cleared before the next sequence is chosen, so IsAnyTutorialRunning is false while
            // that choice is made.
            currentTutorial = null;

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            // The next needed sequence is chosen through Coroutiner.DelayedInvoke with zero delay,
            // not inline.
            Coroutiner.DelayedInvoke(StartNeededSequences, 0f);
            
            OnTutorialFinished.Dispatch();
            ClearFinishedTutorials();
        }
        
        private void ClearFinishedTutorials()
        {
            sequences = sequences.Where(sequence => !savedData.FinishedTutorials.Contains(sequence.ID)).ToList();
        }
        
        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent<TutorialSaveModel>.Deserialize(TutorialSaveModel obj)
        {
            // The loaded object replaces the current save data as a whole, and loading always
            // reports success.
            savedData = obj;
            return true;
        }

        TutorialSaveModel IPersistent<TutorialSaveModel>.Serialize()
        {
            return savedData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            saveLoaded = true;
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // After a load or a skipped load, the base sequences are filtered against the finished
            // ids now in place.
            ClearFinishedTutorials();
        }

        void IPersistent.OnLoadSkipped()
        {
            saveLoaded = true;
            ClearFinishedTutorials();
        }
    }

    /// <summary>
    /// A step-by-step tutorial sequence. currentStepIdx of -1 means it is not running, and each
    /// step's completion callback moves it to the next step.
    /// </summary>
    public abstract class TutorSequenceBase
    {
        public abstract string ID { get; }
        public Action<TutorSequenceBase> OnSequenceFinished;
        protected List<TutorStepLogic> Steps { get; } = new List<TutorStepLogic>(32);
        private int currentStepIdx = -1;
        
        [Inject]
        public Core.Game Game { get; set; }
        [Inject] 
        public IAnalytics Analytics { get; set; }
        [Inject]
        public LogicTutorial Logic { get; set; }
        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }
        [Inject]
        public IInjectionBinder Binder { get; set; }
        public PresentationTutorial Presenter => Logic.Presenter;
        public bool IsRunning => CurrentStep != null;
        /// <summary>
        /// Null whenever the index is outside 0..Count-1. For example, with 3 steps the index 3
        /// reached after the last step gives null, so IsRunning turns false.
        /// </summary>
        protected TutorStepLogic CurrentStep => currentStepIdx > -1 && currentStepIdx < Steps.Count ? Steps[currentStepIdx] : null;
        public virtual bool IsNeeded => false;
        public virtual bool NeedBlockGameSave => false;
        public virtual bool IsRepeatable => false;
        public virtual bool NeedBlockHUD => true;
        public virtual bool TryToSaveAfterCompletion => true;

        public bool WasStarted { get; private set; } = false;

        public virtual bool Init()
        {
            // A non-repeatable sequence that already has steps counts as initialised twice, so
            // Init returns false.
            if (!IsRepeatable && Steps.Count > 0)
            {
                GalraLio.Debug.LogError($"[Tutorial] Trying to initialize sequence {ID} for second time!");
                return false;
            }

            return true;
        }

        public virtual void Start()
        {
            if (IsRunning)
            {
                GalraLio.Debug.LogError($"[Tutorial] Trying to run sequence {ID} for second time!");
            }
            else if (Steps.Count < 1)
            {
                GalraLio.Debug.LogError($"[Tutorial] There are no steps in sequence {ID}, starting aborted. Try to add steps before Start() method call.");
                // With no steps, a non-repeatable sequence finishes at once so its finish handler
                // still fires. A repeatable one stays idle.
                if (!IsRepeatable) CompleteSequence();
            }
            else
            {
                currentStepIdx = 0;
                WasStarted = true;

                GalraLio.Debug.Log($"[Tutorial] Starting Sequence {ID}!");
                // The step's Start only launches a coroutine that yields a frame first, so the
                // listeners added on the next line are in place before any step can complete.
                CurrentStep.Start();
                // Every step gets the same listener. CompleteSequence removes them again, so a
                // later Start does not add them twice.
                Steps.ForEach(s => s.onCompletedCallback.AddListener(RunNextStep));
            }
        }

        protected void RunNextStep(bool cancelAllSteps)
        {
            if (cancelAllSteps)
            {
                // Cancelling skips every remaining step.
                CompleteSequence();
            }
            else
            {
                // Example: with 2 steps, finishing step 1 moves the index to 2. CurrentStep is
                // then null, so the sequence completes instead of starting a step.
                currentStepIdx++;
                if (IsRunning)
                {
                    CurrentStep.Start();
                }
                else
                    CompleteSequence();
            }
        }

        protected virtual void CompleteSequence()
        {
            currentStepIdx = -1;

            GalraLio.Debug.Log($"[Tutorial] Sequence {ID} finished!");
            // Listeners are removed from every step, not just the current one, and
            // OnSequenceFinished fires after that.
            Steps.ForEach(s => s.onCompletedCallback.RemoveAllListeners());
            OnSequenceFinished?.Invoke(this);
        }

        protected TutorStepLogic AddStep()
        {
            var newStep = new TutorStepLogic();
            // Binder must already be injected into this sequence. The step gets its Coroutiner and
            // Logic here, and both are used once it starts.
            Binder.injector.Inject(newStep, false);
            Steps.Add(newStep);
            return newStep;
        }

        public virtual void OnDestroy()
        {
            // Steps of a sequence that never started are left alone.
            if (WasStarted) Steps.ForEach(s => s.Destroy());
        }
    }

    public class OnCompleteCallback : UnityEvent<bool>
    {
    }

    /// <summary>
    /// One tutorial step. Builder calls register delegates, and Start runs them from a coroutine
    /// until the step completes, either by itself, through an Until event or condition, or through
    /// a direct Complete call.
    /// </summary>
    public class TutorStepLogic
    {
        public readonly OnCompleteCallback onCompletedCallback = new OnCompleteCallback();

        private Action subscribeActions;
        private Action unsubscribeActions;
        private Action startActions;
        /// <summary>
        /// All Until(Func) conditions chained into a single check. It is null when none were added.
        /// </summary>
        private Func<bool> untilFuncs;
        private Action completeActions;

        /// <summary>
        /// Set by the Until event overloads. With it set and no conditions, the step waits for a
        /// Complete call instead of finishing by itself.
        /// </summary>
        private bool hasUntilEvents = false;
        private float startDelay = 0f;
        private bool complete = false;
        private bool subscribed = false;

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject] 
        public LogicTutorial Logic { get; set; }

        public PresentationTutorial Presenter => Logic.Presenter;

        public virtual void Start()
        {
            // Resetting the flag lets the same step run again after a previous completion.
            complete = false;
            Coroutiner.StartCoroutine(DelayedStart());
        }

        /// <summary>
        /// Subscribing and then unsubscribing at once makes sure any unsubscribe action runs, even
        /// when the step never reached its subscribe phase. The step counts as complete afterwards,
        /// so a pending start or wait stops there.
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

        private System.Collections.IEnumerator DelayedStart()
        {
            // Waits one frame, so no start action runs during the Start call.
            yield return null;

            if (startDelay > 0f)
            {
                yield return new WaitForSeconds(startDelay);
            }

            // A step destroyed or completed during the wait never subscribes and never runs its
            // start actions.
            if (complete)
            {
                yield break;
            }

            TrySubscribe();
            if (startActions != null)
            {
                // Start actions run one at a time in the order they were added, so an action that
                // completes the step stops those added after it.
                foreach (var action in startActions.GetInvocationList())
                {
                    ((Action) action)();
                    if (complete)
                    {
                        break;
                    }
                }
            }

            if (!complete)
            {
                // Если мы не зависим от других действий - заканчиваем сами
                if(!hasUntilEvents && untilFuncs == null)
                    Complete(false);

                if (untilFuncs != null && !complete)
                {
                    // Several Until(Func) conditions are combined into one delegate that returns
                    // true only when every added condition is true.
                    yield return new WaitUntil(() => complete || untilFuncs());
                    // Reached when every condition holds or the step was already completed. In the
                    // second case, the guard in Complete makes this call do nothing.
                    Complete(false);
                }
            }
        }

        private void TrySubscribe()
        {
            // subscribed is set only when subscribe actions exist, so unsubscribe actions run only
            // if at least one Subscribe call was made.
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
                unsubscribeActions?.Invoke();
                subscribed = false;
            }
        }

        public virtual void Complete(bool cancelAllSteps)
        {
            // Guarded so that completion happens once per run. A second call from an event,
            // condition or timer does nothing.
            if (!complete)
            {
                complete = true;
                // Finish actions run and subscriptions are removed before the sequence is told, so
                // UI such as arrows, hints and rects is cleared before the next step starts.
                completeActions?.Invoke();
                TryUnsubscribe();
            
                onCompletedCallback.Invoke(cancelAllSteps);
            }
        }

        public TutorStepLogic ShowOverheadArrowAt(Func<IWorldPositionProvider> worldPositionProviderGetter, Vector3 screenPositionShift = default, Vector3 rotationEuler = default)
        {
            Do(
                () =>
                {
                    // The arrow is keyed by this step, and the finish action below hides that same
                    // entry.
                    Presenter.ShowArrow(this, worldPositionProviderGetter, screenPositionShift, rotationEuler);
                });
            
            DoAtFinish(() =>
            {
                Presenter.HideArrow(this);
            });
            
            return this;
        }
        
        public TutorStepLogic ShowOverheadArrowAt(Func<Transform> transformGetter, Vector3 screenPositionShift = default, Vector3 rotationEuler = default)
        {
            Do(
                () =>
                {
                    Presenter.ShowArrow(this, transformGetter, screenPositionShift, rotationEuler);
                });
            
            DoAtFinish(() =>
            {
                Presenter.HideArrow(this);
            });
            
            return this;
        }

        /// <summary>
        /// The listener is added by a start action and removed at finish or when the step is
        /// destroyed. An event raised before the step's start actions run does not complete it.
        /// </summary>
        public TutorStepLogic Until(UnityEvent finishOnEvent)
        {
            // Keeps DelayedStart from finishing the step right after its start actions, so the
            // step waits for the event.
            hasUntilEvents = true;
            
            UnityAction action = () =>
            {
                Complete(false);
            };

            Do(
                () =>
                {
                    finishOnEvent.AddListener(action);
                });
            Subscribe(() => { }, () =>
            {
                finishOnEvent.RemoveListener(action);
            });

            return this;
        }
        
        public TutorStepLogic Until<T>(UnityEvent<T> finishOnEvent)
        {
            hasUntilEvents = true;
            
            // The event argument is ignored. Any invocation completes the step.
            UnityAction<T> action = a =>
            {
                Complete(false);
            };

            Do(
                () =>
                {
                    finishOnEvent.AddListener(action);
                });
            Subscribe(() => { }, () =>
            {
                finishOnEvent.RemoveListener(action);
            });

            return this;
        }

        public TutorStepLogic Until(Func<bool> condition)
        {
            if (untilFuncs == null)
            {
                untilFuncs = new Func<bool>(condition);
            }
            else
            {
                var previous = untilFuncs;
                // Example: Until(a).Until(b) gives a combined check equal to a() && b(). While a
                // returns false, b is not called.
                untilFuncs = () => previous() && condition();
            }

            return this;
        }

        public TutorStepLogic Do(Action action)
        {
            // Actions are appended to a multicast delegate and later run in call order, so the
            // order of builder calls decides what happens first.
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

        public TutorStepLogic Delay(float time)
        {
            // A later call replaces an earlier value. A delay of zero or less means only the
            // one-frame wait happens.
            startDelay = time;
            return this;
        }
        
        public TutorStepLogic ShowTutorialMessage(string message, bool anchoredAtLeftSide = true, Sprite customAvatar = null)
        {
            Do(() => Presenter.ShowTextHintMessage(message, anchoredAtLeftSide, customAvatar));
            // Hiding goes straight to the tutorial message widget on the presenter's gui.
            DoAtFinish(() => Presenter.gui.tutorialMsg.HideTextHint());
            return this;
        }
        public TutorStepLogic MoveCamera(Func<Transform> targetGetter, bool lockCameraForStep = false, System.Action<bool> onComplete_ = null)
        {
            Do(() =>
            {
                // The target is looked up when the step starts, not when it is built. A null
                // target skips the camera move.
                var target = targetGetter();
                if (target == null) return;
                Vector3 v = target.position;
                CameraController.instance.CenterCameraOn(v, onComplete_, false, false);
            });
            // Locking uses its own start and finish actions, so the lock is released when the step
            // completes.
            if (lockCameraForStep) LockCameraForStep();

            return this;
        }
        public TutorStepLogic MoveCamera(Vector3 target, bool lockCameraForStep = false, System.Action<bool> onComplete_ = null, bool use3D = false)
        {
            Do(() =>
            {
                if (use3D)
                {
                    // Projection happens when the start action runs, reassigning the captured
                    // target.
                    target = ProjectToGround(target);
                }

                CameraController.instance.CenterCameraOn(target, onComplete_, false, false);
            });
            if (lockCameraForStep) LockCameraForStep();

            return this;
        }
        public TutorStepLogic AnimateCamera(Vector3? position, float? rotation = null, float? zoom = null,
            bool projectPosition = false, Action<bool> onComplete_ = null)
        {
            var pos = position;
            if (pos != null && projectPosition)
            { 
                pos = ProjectToGround(pos.Value);
            }
            var movement = new CameraMovement
            {
                Position = pos,
                Rotation = rotation,
                Zoom = zoom
            };
            movement.OnComplete += onComplete_;
            CameraController.instance.Animate(movement, false);
            return this;
        }

        public TutorStepLogic MoveCamera(Func<IWorldPositionProvider> targetGetter, bool lockCameraForStep = false, System.Action<bool> onComplete_ = null, bool use3D = false)
        {
            Do(() =>
            {
                var target = targetGetter().GetWorldPosition();
                // The height is dropped before projecting. For example, a provider position of (3,
                // 5, 7) becomes (3, 0, 7).
                target = new Vector3(target.x, 0f, target.z);
                if (use3D)
                {
                    target = ProjectToGround(target);
                }
                CameraController.instance.CenterCameraOn(target, onComplete_, false, false);
            });
            if (lockCameraForStep) LockCameraForStep();

            return this;
        }

        public TutorStepLogic LockCameraForStep()
        {
            Do(() =>
            {
                Presenter.LockCamera(true);
            });
            DoAtFinish(() =>
            {
                Presenter.LockCamera(false);
            });
            return this;
        }

        public TutorStepLogic DebugName(string name)
        {
            // The name is not stored or used. The call only returns this step so the chain can
            // continue.
            return this;
        }

        public TutorStepLogic BreakAtStartIf(Func<bool> condition, bool cancelAllSteps = false)
        {
            Do(() =>
            {
                // Completing here stops any start actions added after this one. With
                // cancelAllSteps true, the whole sequence ends.
                if (condition()) Complete(cancelAllSteps);
            });
            return this;
        }

        public TutorStepLogic ShowRect(Func<IWorldPositionProvider> targetGetter, Vector2 rectSize, Vector2 rectOffset, bool isRectVisible = true)
        {
            Do(()=>{Presenter.ShowRectAt(targetGetter(), rectSize, rectOffset, isRectVisible);});
            // Both ShowRect overloads and ShowBlockRect clear the rect with the same HideRect call
            // at finish.
            DoAtFinish(()=>{Presenter.HideRect();});
            return this;
        }

        public TutorStepLogic ShowRect(Func<RectTransform> targetGetter, bool isShadowVisible = true)
        {
            Do(() => Presenter.ShowRectAt(targetGetter(), Vector2.zero, isShadowVisible));
            DoAtFinish(() => Presenter.HideRect());
            return this;
        }

        public TutorStepLogic ShowBlockRect(bool isRectVisible = true)
        {
            Do(()=>{Presenter.ShowBlockRect(isRectVisible);});
            DoAtFinish(()=>{Presenter.HideRect();});
            return this;
        }
        public TutorStepLogic Wait(float delay)
        {
            var wait = new UnityEvent();
            Do(() =>
            {
                // The third argument of DOVirtual.DelayedCall is ignoreTimeScale, so the delay
                // counts real time even when time scale is 0.
                DOVirtual.DelayedCall(delay, () => wait.Invoke(), true);
            });

            // This action is added before the one Until adds, but both run in the same loop, so
            // the listener is in place before the delay can elapse.
            return Until(wait);
        }

        Vector3 ProjectToGround(Vector3 pos)
        {
            // The ground is the plane y = 0 facing up.
            var ground = new Plane(Vector3.up, Vector3.zero);
            var ray = new Ray(pos, Camera.main.transform.forward);
            if (ground.Raycast(ray, out var dist))
            {
                // Example: from (0, 10, 0) with the camera looking straight down, dist is 10 and
                // the result is (0, 0, 0). Looking down at 45 degrees toward +z, dist is about
                // 14.14 and the result is (0, 0, 10).
                return ray.GetPoint(dist);
            }
            else
            {
                return pos; // This means it has hit infinite
            }
        }
    }
}
