/*
 * Drives the lane quest through three state objects kept in one dictionary keyed by
 * LaneQuestState. The cycle runs from Tutorial into WaitForNewQuests, and then WaitForNewQuests
 * and ProgressAccumulation alternate. PostConstruct builds, injects and prepares each state and
 * wires its completion event back into SwitchQuestState. SwitchQuestState releases the active
 * state and starts the next one with the previous state's save model. Completion of the cooldown
 * state can be held back until FinishCooldownStateIfCan is called. Callers read the active state's
 * quest logic, skippable and save model through the manager, and RestoreData or StartTutorialQuest
 * jump straight to a given state.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Notifications;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using UnityEngine;
using UnityEngine.Events;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public class LaneQuestManager
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        public class LaneQuestPersistentData
        {
            public SportLaneQuestData[] questDatas;
            public SportObjectiveData[][] objectiveDatas;

            public LaneQuestState questState;

            public GalraLio.MyGym.Core.Timer.TimerFloat questStateTimer;

            public bool isLastProgressAccumulationFailed;
            /// <summary>
            /// The JSON key stays spelled as given so data serialized under it keeps mapping to
            /// firstEnter; if the key changed, loading older data would leave the field at its
            /// default of true.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("fisrtEnter")]
            public bool firstEnter = true;
        }

        /// <summary>
        /// Raised when any state's quest logic is replaced or a quest is claimed, and after each
        /// cooldown completion whether or not the state actually switched.
        /// </summary>
        public readonly UnityEvent onQuestsUpdated = new UnityEvent();

        /// <summary>
        /// Consulted when the cooldown timer completes: true switches to ProgressAccumulation at
        /// once, while false (the default) or a null delegate leaves the manager waiting for
        /// FinishCooldownStateIfCan.
        /// </summary>
        public Func<bool> CanAutoFinishCooldown = () => false;

        private readonly Dictionary<LaneQuestState, LaneQuestManagerState> states = new Dictionary<LaneQuestState, LaneQuestManagerState>();
        private LaneQuestState currentState = LaneQuestState.Tutorial;

        /// <summary>
        /// Set only when the cooldown completed without auto-finishing; FinishCooldownStateIfCan
        /// clears it just before it switches, so one completion allows one manual switch.
        /// </summary>
        private bool readyToFininshCooldownState;

        public bool IsCurentQuestTutorial => currentState == LaneQuestState.Tutorial;

        /// <summary>
        /// These properties index the dictionary with currentState, so they throw
        /// KeyNotFoundException until PostConstruct has added the three states.
        /// </summary>
        public LaneQuestLogic CurrentLaneQuest => states[currentState].LaneQuestLogic;
        public ISkippable CurrentSkippable => states[currentState].Skippable;

        private LaneQuestSaveModel persistentData => states[currentState].persistentData;

        [PostConstruct]
        public void PostConstruct()
        {
            states.Add(LaneQuestState.Tutorial, new LaneQuestManagerTutorialState());
            states.Add(LaneQuestState.WaitForNewQuests, new LaneQuestManagerCooldownState());
            states.Add(LaneQuestState.ProgressAccumulation, new LaneQuestManagerCollectProgressState());

            foreach (var state in states.Values)
            {
                // Injection must come before Prepare, because Prepare subscribes to the injected
                // QuestClaimed signal.
                Binder.injector.Inject(state, false);
                state.Prepare();

                // Only the cooldown state's completion goes through CanAutoFinishCooldown; the
                // tutorial and progress states switch as soon as they complete.
                if (state is LaneQuestManagerCooldownState)
                {
                    state.onStateCompleted.AddListener(() =>
                    {
                        if (CanAutoFinishCooldown != null && CanAutoFinishCooldown())
                        {
                            SwitchQuestState();
                        }
                        else
                        {
                            readyToFininshCooldownState = true;
                        }

                        onQuestsUpdated.Invoke();
                    });
                }
                else
                {
                    state.onStateCompleted.AddListener(SwitchQuestState);
                }

                // Every state's Prepare listener forwards claims here, so a single claim reaches
                // onQuestsUpdated once per state, active or not.
                state.onQuestLogicUpdated.AddListener(onQuestsUpdated.Invoke);
            }

            //start by default
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }

        public bool FinishCooldownStateIfCan()
        {
            // The lock serializes calls to this method, and the check and reset of the flag sit
            // inside it, so a ready cooldown yields one switch.
            lock (this)
            {
                if (currentState != LaneQuestState.WaitForNewQuests || !readyToFininshCooldownState)
                    return false;

                readyToFininshCooldownState = false;

                SwitchQuestState();

                return true;
            }
        }

        /// <summary>
        /// Tutorial and ProgressAccumulation both lead to WaitForNewQuests, and WaitForNewQuests
        /// leads to ProgressAccumulation; the finished state's save model is passed to the next
        /// state's Start.
        /// </summary>
        private void SwitchQuestState()
        {
            //we should allow to change from switch only - after cooldown or after complete quest - else we possible have troubles
            var nextState = currentState == LaneQuestState.Tutorial
                            || currentState == LaneQuestState.ProgressAccumulation
                ? LaneQuestState.WaitForNewQuests
                : LaneQuestState.ProgressAccumulation;

            var currentData = states[currentState];

            SwitchQuestState(nextState, currentData.persistentData);
        }

        private void SwitchQuestState(LaneQuestState next, LaneQuestSaveModel data)
        {
            // The outgoing state is released first so it drops its listeners before the next one
            // subscribes; on the first call from PostConstruct this releases the Tutorial state
            // before it was ever started.
            states[currentState].Release();

            currentState = next;

            states[currentState].Start(data);
        }

        /// <summary>
        /// Jumps straight to the saved questState and hands that state the whole save model,
        /// bypassing the normal cycle.
        /// </summary>
        public void RestoreData(LaneQuestSaveModel laneQuestPersistentData)
        {
            SwitchQuestState(laneQuestPersistentData.questState, laneQuestPersistentData);
        }

        public LaneQuestSaveModel GetPersistentData()
        {
            return persistentData;
        }

        /// <summary>
        /// The TimeSpan is converted to seconds, so 90 minutes becomes 5400f; if the timer reaches
        /// zero, the state's completion handler, and so a state switch, can run inside this call.
        /// </summary>
        public void PushTimer(TimeSpan timeSpan)
        {
            LaneQuestManagerState s = states[currentState];
            s.FastForwardTimer((float)timeSpan.TotalSeconds);
        }

        public void StartTutorialQuest()
        {
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }
    }
}
