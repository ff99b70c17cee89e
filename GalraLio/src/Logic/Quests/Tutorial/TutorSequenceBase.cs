/*
 * Base for a tutorial sequence: a list of steps run one after another, with the current step index
 * as its only run state. Start subscribes RunNextStep to every step's completion callback, so each
 * completed step advances the index; moving past the last step calls CompleteSequence, which
 * resets the index, clears those listeners and reports to OnSequenceFinished. Subclasses override
 * the virtual flags to tell the manager when they are needed and what they block, and build steps
 * with AddStep before calling base Start.
 */
using System;
using System.Collections.Generic;
using Core.Analytics;
using Data.Person;
using Logic.Core;
using Logic.FacadesBase;
using Logic.Persons;
using Presentation.Facades;
using Presentation.Providers;
using Presentation.Windows;
using UnityEngine;
using UnityEngine.Events;
using View.Rooms;
using View.Rooms.Providers;
using View.UI;
using View.UI.Base;
using View.UI.OverheadUI;

namespace Logic.Quests.Tutorial
{
    public class TutorSequenceBase
    {
        public Action<TutorSequenceBase> OnSequenceFinished;
        protected IGameCore gameCore;
        protected PresentationTutorial presenter;
        protected List<TutorStepLogic> Steps = new List<TutorStepLogic>();
        /// <summary>
        /// -1 means not running; CurrentStep becomes null whenever the index leaves 0..Count-1,
        /// which IsRunning relies on.
        /// </summary>
        private int _currentStepInd = -1;

        public TutorSequenceBase(IGameCore gameCore, PresentationTutorial presenter)
        {
            this.gameCore = gameCore;
            this.presenter = presenter;
        }

        public bool IsRunning => this.CurrentStep != null;

        public virtual bool IsNeeded { get { return false; } }
        public virtual bool NeedBlockGameSave { get { return false; } }
        public virtual bool IsRepeat { get { return false; } }
        public virtual bool NeedBlockHUD { get { return true; } }
        public virtual bool IsParallel { get { return false; } }
        public virtual bool ForceHandleBirthEvent { get { return false; } }

        protected TutorStepLogic CurrentStep
        {
            get { return this._currentStepInd > -1 && this._currentStepInd < this.Steps.Count ? this.Steps[this._currentStepInd] : null; }
        }
        
        public virtual void Init(){}

        public virtual void OnMessageHide() { }
        public virtual void OnLevelUpWindowHide() { }
        public virtual void OnPersonBirth(Person person, bool restored, Data.Room.CharacterDestination destination) { }
        public virtual void OnLevelUp(int level) { }

        public virtual void Start()
        {
            // A second call while running is refused. With no steps a non-repeating sequence
            // completes at once, so the manager records it as finished and lowers the blockers it
            // raised; a repeating one just returns.
            if (this.IsRunning)
            {
                UnityEngine.Debug.LogError("Trying to run sequence second time");
                return;
            }

            if (Steps.Count < 1)
            {
                Debug.LogErrorFormat("There are no steps in sequence {0}, starting aborted. Try to add steps before TutorSequenceBase.Start() method call.", this.GetType().Name);
                if (!IsRepeat) CompleteSequence();
                return;
            }

            this._currentStepInd = 0;
            CurrentStep.Start();
            UnityEngine.Debug.LogFormat("Tutorial: sequence {0} started!", this.GetType().Name);
            UnityEngine.Debug.LogFormat("Step {0} ({1}) from tutor sequence {2} started.", _currentStepInd, CurrentStep.debugName, this.GetType().Name);
            this.Steps.ForEach(s => s.onCompletedCallback.AddListener(RunNextStep));
        }

        protected void RunNextStep()
        {
            // With three steps, finishing step 2 moves the index to 3, CurrentStep becomes null
            // and the sequence completes.
            this._currentStepInd++;

            if (this.IsRunning)
            {
                this.CurrentStep.Start();
                UnityEngine.Debug.LogFormat("Step {0} ({1}) from tutor sequence {2} started.", _currentStepInd, CurrentStep.debugName, this.GetType().Name);
            }
            else this.CompleteSequence();
        }

        protected virtual void CompleteSequence()
        {
            // The index is reset before the callback so IsRunning is already false when the
            // manager looks for the next sequence; listeners are cleared so a later Start does not
            // add a second RunNextStep to each step.
            this._currentStepInd = -1;
            UnityEngine.Debug.LogFormat("Tutorial: sequence {0} finished!", this.GetType().Name);
            this.Steps.ForEach(s => s.onCompletedCallback.RemoveAllListeners());
            if (this.OnSequenceFinished != null) this.OnSequenceFinished(this);
        }

        /// <summary>
        /// Steps share the sequence's game core and presenter and run in the order AddStep is
        /// called.
        /// </summary>
        protected TutorStepLogic AddStep()
        {
            TutorStepLogic t = new TutorStepLogic(this.gameCore, this.presenter);
            Steps.Add(t);
            return t;
        }

        public virtual void OnDestroy() { }
    }
}
