/*
 * Overhead icon showing the time left on an ITimedProcess and running a callback once when it
 * reaches zero. SetData stores the process and the callback, enables the component, and renders at
 * once. Refreshes come from both Update and a coroutine that ticks once a second, started in
 * OnEnable and stopped in OnDisable. At zero the text is cleared, the component disables itself,
 * and the callback fires; Cleanup drops the callback and process without firing it. PerformUpdate
 * reads TimedProcess.EndTime, so SetData must run before the component is enabled.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Timer Icon")]
    public class TimerIcon : GenericOverheadIcon
    {
        #region Fields
        /// <summary>
        /// Cleared before it is invoked, so each SetData callback fires at most once.
        /// </summary>
        private Action onTimeout;

        /// <summary>
        /// Handle of the running coroutine; non-null means a job is active, which blocks a second
        /// start and gives OnDisable something to stop.
        /// </summary>
        private IEnumerator updateJob;

        #region Views
        #region Fields
        /// <summary>
        /// Found lazily by the TimeValue setter as a Text named "DurationTxt" on this object or a
        /// child.
        /// </summary>
        protected Text timeText;

        [SerializeField, EditorAssigned] protected bool localTime;
        #endregion

        protected ITimedProcess TimedProcess { get; private set; }
        #endregion
        #endregion
        
        #region Serialization
        [Serializable]
        public class Holder : OverheadIconInstanceHolder<TimerIcon>
        {
            #region Constructors
            public Holder()
            {
            }

            public Holder(TimerIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent)
            {
            }
            #endregion
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Clamps to zero and returns zero when no process is set; a process reporting -3.2 seconds
        /// reads as 0.
        /// </summary>
        protected float TimeLeft
        {
            get
            {
                if (TimedProcess == null)
                {
                    return 0f;
                }

                var timeLeft = TimedProcess.TimeLeft;
                return timeLeft > 0f ? timeLeft : 0f;
            }
        }
        
        /// <summary>
        /// Rounds to the nearest whole second: 0.4 becomes 0 and triggers the timeout branch, while
        /// 0.6 becomes 1.
        /// </summary>
        protected int TimeLeftNoFractions => Mathf.RoundToInt(TimeLeft);

        protected string TimeValue
        {
            set
            {
                // The lookup repeats on every set until a Text is found; while none exists, the
                // value is dropped.
                if (timeText == null)
                {
                    timeText = gameObject.GetComponentInSelfOrChild<Text>("DurationTxt");
                    if (timeText == null)
                    {
                        return;
                    }
                }
                
                timeText.text = value;
                // An empty value hides the text object, which is how the timeout branch clears the
                // display.
                timeText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        #endregion

        #region Unity
        protected void Update()
        {
            PerformUpdate();
        }

        protected void OnEnable()
        {
            // Skips starting a second coroutine while one is still registered.
            if (updateJob != null)
            {
                return;
            }
            
            updateJob = UpdateJob();
            StartCoroutine(updateJob);
        }

        protected void OnDisable()
        {
            if (updateJob == null)
            {
                return;
            }

            // Stops the coroutine through the same IEnumerator passed to StartCoroutine, then
            // clears the handle so OnEnable can start a new one.
            StopCoroutine(updateJob);
            updateJob = null;
        }
        #endregion

        #region Splice Commands
        [UsedImplicitly]
        public void SetData(ITimedProcess timedProcess, Action onTimeout = null)
        {
            TimedProcess = timedProcess;
            this.onTimeout = onTimeout;
            // Enabling runs OnEnable, which starts the once-a-second job if none is running.
            enabled = true;
            
            PerformUpdate();
        }
        #endregion

        #region Protected
        
        protected virtual void PerformUpdate()
        {
            // An end time of DateTime.MaxValue means no end: the icon shows ∞ and never reaches
            // the timeout.
            if (TimedProcess.EndTime == DateTime.MaxValue)
            {
                TimeValue = "∞";
                return;
            }
            
            var time = TimeLeftNoFractions;
            if (time > 0)
            {
                TimeValue = PrintHelper.GetTimeString(time);
            }
            else
            {
                TimeValue = string.Empty;
                // Disabling comes before the callback, so a callback that calls SetData re-enables
                // the icon and nothing turns it off again.
                enabled = false;
                OnTimeout();
            }
        }

        protected void OnTimeout()
        {
            if (onTimeout == null)
            {
                return;
            }

            // The callback is copied and the field cleared before the call, so a new callback set
            // inside it by SetData is kept.
            var callback = onTimeout;
            onTimeout = null;
            
            callback();
        }

        public virtual void Cleanup()
        {
            onTimeout = null;
            enabled = false;
            TimedProcess = null;
        }

        public IEnumerator UpdateJob()
        {
            // The first tick waits one frame after the job starts.
            yield return null;
            
            while (enabled)
            {
                PerformUpdate();
                yield return new WaitForSeconds(1f);
            }

            updateJob = null;
        }
        #endregion
    }
}
