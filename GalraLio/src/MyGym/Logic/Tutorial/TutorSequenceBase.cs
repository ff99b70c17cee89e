/*
 * Base for tutorial sequences: a subclass adds steps with AddStep, then calls Start, which starts
 * step 0 and subscribes RunNextStep to each step's completion event. Each completion moves the
 * index forward. Going past the last step, or completing with the cancel flag, calls
 * CompleteSequence, which resets the index, unsubscribes and raises OnSequenceFinished. IsRunning
 * is derived only from the index.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial
{
	public abstract class TutorSequenceBase
	{
		public Action<TutorSequenceBase> OnSequenceFinished;
		public abstract string ID { get; }
		
		[Inject] public Game Game { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }
		[Inject] public LogicTutorial Logic { get; set; }
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		[Inject] public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }
		
		public PresentationTutorial Presenter => Logic.Presenter;
		public bool IsRunning => CurrentStep != null;
		
		/// <summary>
		/// An index of -1 or one past the end gives null, which is what IsRunning reads as "not
		/// running".
		/// </summary>
		protected TutorStepLogic CurrentStep
			=> (currentStepIdx > -1 && currentStepIdx < Steps.Count) ? Steps[currentStepIdx] : null;
		
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<TutorStepLogic> steps = new List<TutorStepLogic>(32);
		
		protected List<TutorStepLogic> Steps => steps;
		
		public virtual bool IsNeeded => false;
		public virtual bool NeedBlockGameSave => false;
		public virtual bool IsRepeatable => false;
		public virtual bool NeedBlockHUD => true;
		public virtual bool TryToSaveAfterCompletion => true;
		public bool WasStarted { get; private set; }
		
		private int currentStepIdx = -1;
		
		protected TutorSequenceBase()
		{
			
		}
		
		public virtual bool Init()
		{
			// Steps are never cleared, so a non-repeatable sequence that already has steps refuses
			// a second Init.
			if (!IsRepeatable && Steps.Count > 0)
			{
				Debug.LogError($"[Tutorial] Trying to initialize sequence {ID} for second time!");
				return false;
			}
			
			return true;
		}
		
		public virtual void Start()
		{
			#region General
			
			if (IsRunning)
			{
				Debug.LogError($"[Tutorial] Trying to run sequence {ID} for second time!");
				return;
			}
			
			if (Steps.Count < 1)
			{
				Debug.LogError($"[Tutorial] There are no steps in sequence {ID}, starting aborted. Try to add steps before Start() method call.");
				
				// A non-repeatable sequence with no steps still finishes, so OnSequenceFinished
				// listeners fire; a repeatable one just returns.
				if (!IsRepeatable)
				{
					CompleteSequence();
				}
				
				return;
			}
			
			currentStepIdx = 0;
			WasStarted = true;
			Debug.Log($"[Tutorial] Starting Sequence {ID}!");
			CurrentStep.Start();
			
			Steps.ForEach(s =>
			{
				s.onCompletedCallback.AddListener(RunNextStep);
			});
			
			#endregion
		}
		
		protected void RunNextStep(bool cancelAllSteps)
		{
			// A step reporting cancel skips all remaining steps.
			if (cancelAllSteps)
			{
				CompleteSequence();
				return;
			}
			
			currentStepIdx++;
			
			if (IsRunning)
			{
				CurrentStep.Start();
			}
			else
			{
				CompleteSequence();
			}
		}
		
		protected virtual void CompleteSequence()
		{
			currentStepIdx = -1;
			Debug.Log($"[Tutorial] Sequence {ID} finished!");
			// Removing listeners prevents duplicate subscriptions if the sequence is started
			// again.
			Steps.ForEach(s => s.onCompletedCallback.RemoveAllListeners());
			OnSequenceFinished?.Invoke(this);
		}
		
		protected TutorStepLogic AddStep()
		{
			var newStep = new TutorStepLogic();
			// The step is injected so it gets its own dependencies before it is configured.
			Binder.injector.Inject(newStep);
			
			Steps.Add(newStep);
			
			return newStep;
		}
		
		public virtual void OnDestroy()
		{
			if (WasStarted)
			{
				Steps.ForEach(s => s.Destroy());
			}
		}
	}
	
	/// <summary>
	/// Carries the cancel flag passed to RunNextStep.
	/// </summary>
	public class OnCompleteCallback : UnityEngine.Events.UnityEvent<bool>
	{
	}
}
