/*
 * Scene view for the wheel object. It shows a clickable overhead icon and a countdown icon, and
 * toggles the animator's Blinking flag. UpdateOverheadUI is the single refresh path: prize,
 * free-spin, level-up and game-start signals call it, and so do advertisement callbacks and the
 * timer icon. Listeners added in Start are removed in OnDestroy. The view also serves as the
 * ITimedProcess the timer icon reads, with its times taken from the logic's cooldown timer.
 */
using System;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using ITimedProcess = GalraLio.MyGym.Logic.Common.SkipLogic.ITimedProcess;

namespace GalraLio.MyGym.View.WheelOfFortune
{
    public class WheelOfFortuneView3d : strange.extensions.mediation.impl.View, ITimedProcess
    {
        [Inject] public Game Game { get; set; }
        [Inject] public LogicWheelOfFortune WheelOfFortune { get; set; }
        [Inject] public Core.Strange.Signals.GameStarted GameStarted { get; set; }
        [Inject] public Core.Strange.Signals.WheelOfFortunePrizeReceived WheelOfFortunePrizeReceived { get; set; }
        [Inject] public Core.Strange.Signals.WheelOfFortuneChangeFreeSpin WheelOfFortuneChangeFreeSpin { get; set; }
        [Inject] public Core.Strange.Signals.LevelUpSignal LevelUpSignal { get; set; }
        [SerializeField] protected Sprite icon;
        [SerializeField] protected TimerIcon.Holder timerOverhead;
        [SerializeField] protected GenericOverheadIcon.Holder iconHolder;
        
        /// <summary>
        /// Sets the click handler of the overhead icon, which exists only after Awake has
        /// instantiated it.
        /// </summary>
        public void overheadUiAction(Action value) => iconHolder.instance.onClick = value;

        private Animator animator;
        private TimerFloat timer;
        private Transform overheadPos;

        /// <summary>
        /// These read the timer stored by SetTimer and are valid only after a timer has been stored
        /// there.
        /// </summary>
        public DateTime EndTime => this.timer.EndDateTime;
        public float TotalTime => this.timer.SecondsTotal;
        public float TimeLeft => this.timer.SecondsToFinish;

        private void setBlinking(bool value)
        {
            animator.SetBool("Blinking", value);
        }

        /// <summary>
        /// True only when the timer icon has been created and is currently shown.
        /// </summary>
        private bool timerIsOn => timerOverhead.instance != null && timerOverhead.icon.gameObject.activeSelf;

        private void iconsIsOn(bool value) => iconHolder?.icon?.gameObject.SetActive(value);

        private void SetTimerOverheadActive(bool value) => timerOverhead.icon.gameObject.SetActive(value);

        /// <summary>
        /// Needs a child transform named OverheadPos, because both overhead icons are pinned to its
        /// position.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
            overheadPos = transform.Find("OverheadPos");
            iconHolder.Instantiate(this, true);
            this.iconHolder.icon.worldPositionProvider = new FixedWorldPositionProvider(overheadPos.position, true);
            iconHolder.icon.gameObject.SetActive(true);
            this.iconHolder.instance.sprite = this.icon;
        }
        
        protected override void Start()
        {
            base.Start();
            // Outside main mode the icon holder is cleaned up, but the listeners below are still
            // added.
            if (!Game.IsInMainMode)
            {
                this.iconHolder.Cleanup();
            }

            WheelOfFortunePrizeReceived.AddListener(OnPrizeReceived);
            WheelOfFortuneChangeFreeSpin.AddListener(FreeSpinHandler);
            this.LevelUpSignal.AddListener(OnLevelUp);
            GameStarted.AddListener(OnGameStarted);

            Advertisements.instance.onRewardedVideoWatched += UpdateOverheadUI;
            Advertisements.instance.onRewardedVideoAvailable += UpdateOverheadUI;
            Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateOverheadUI;
        }

        private void FreeSpinHandler()
        {
            UpdateOverheadUI();
        }

        private void OnPrizeReceived(Reward reward)
        {
            UpdateOverheadUI();
        }

        private void OnGameStarted(bool gameStarted)
        {
            UpdateOverheadUI();
        }
        
        private void OnLevelUp(int level)
        {
            UpdateOverheadUI();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.WheelOfFortuneChangeFreeSpin?.RemoveListener(FreeSpinHandler);
            this.WheelOfFortunePrizeReceived?.RemoveListener(OnPrizeReceived);
            this.LevelUpSignal?.RemoveListener(OnLevelUp);
            this.GameStarted?.RemoveListener(OnGameStarted);

            if (Advertisements.instance != null)
            {
                Advertisements.instance.onRewardedVideoWatched -= UpdateOverheadUI;
                Advertisements.instance.onRewardedVideoAvailable -= UpdateOverheadUI;
                Advertisements.instance.UpdateAdverticementEnabled_Callback -= UpdateOverheadUI;
            }
        }

        /// <summary>
        /// Creates the timer icon on first use, then stores the timer and binds the icon to this
        /// view with UpdateOverheadUI as its callback.
        /// </summary>
        private void SetTimer(TimerFloat timer)
        {
            if (timerOverhead.instance == null)
            {
                CreateTimer();
            }

            this.timer = timer;
            this.SetTime();
        }

        /// <summary>
        /// Only hides the icon and keeps the instance, so a later SetTimer just binds it again.
        /// </summary>
        private void HideTimer()
        {
            if (timerOverhead.instance)
            {
                SetTimerOverheadActive(false);
            }
        }

        private void SetTime()
        {
            this.timerOverhead.instance.SetData(this, UpdateOverheadUI);
            SetTimerOverheadActive(true);
        }

        private void CreateTimer()
        {
            timerOverhead.Instantiate(this, true);
            timerOverhead.icon.worldPositionProvider = new FixedWorldPositionProvider(overheadPos.position, true);
            SetTimerOverheadActive(true);
        }

        public void UpdateOverheadUI()
        {
            // The icon shows when the wheel is unlocked and either a free spin is pending or a
            // video is ready with no timer. For example, an unlocked wheel with a ready video but
            // an existing timer stays hidden.
            iconsIsOn(WheelOfFortune.IsAvailable && ((WheelOfFortune.IsRewardedVideoAvailable() && WheelOfFortune.Timer == null) || WheelOfFortune.HasFreeSpins()));
            UpdateTimerOnScene();
        }
        private void UpdateTimerOnScene()
        {
            // Below the unlock level the wheel neither blinks nor touches the timer icon.
            if (!WheelOfFortune.IsAvailable)
            {
                setBlinking(false);
                return;
            }

            // Unlike the icon above, blinking ignores the cooldown timer.
            setBlinking(WheelOfFortune.IsRewardedVideoAvailable() || WheelOfFortune.HasFreeSpins());

            // The timer icon shows only while a cooldown counts down and is bound only when it
            // switches from hidden to shown. Once the cooldown runs out the icon is hidden, even
            // though the logic keeps the finished timer until ResetTimer.
            if (WheelOfFortune.IsTimerFinished)
            {
                if (this.timerIsOn)
                {
                    HideTimer();
                }
            }
            else if (!this.timerIsOn)
            {
                this.SetTimer(WheelOfFortune.Timer);
            }
            
        }
    }
}
