/*
 * Runs the lane quest cycle as a small state machine with three states: Tutorial, WaitForNewQuests
 * (the cooldown) and ProgressAccumulation. Each state object owns its own quest logic and
 * persistent data, and the manager holds only the current key. When a state reports completion,
 * SwitchQuestState releases it and starts the next one, passing on the outgoing state's persistent
 * data. Tutorial and ProgressAccumulation both lead to WaitForNewQuests, and WaitForNewQuests
 * leads back to ProgressAccumulation. Completion of the cooldown can be held back until
 * FinishCooldownStateIfCan is called, unless canAutoFinishCooldown allows an immediate switch.
 * Every state's logic updates are forwarded through onQuestsUpdated.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public class LaneQuestManager
    {
        #region Data
	
        /// <summary>
        /// Snapshot of the active state's data that is handed from one state to the next;
        /// questState is what RestoreData uses to pick the state to resume in.
        /// </summary>
        public class LaneQuestPersistentData
        {
            /// <summary>
            /// Serialized under the JSON name given in the attribute, so saved data must keep using
            /// that exact key.
            /// </summary>
            [JsonProperty(PropertyName = "fisrtEnter")]
            public bool firstEnter = true;
            public SportLaneQuestData[] questDatas;
            public SportObjectiveData[][] objectiveDatas;
            public LaneQuestState questState;
            public TimerFloat questStateTimer;
            public bool isLastProgressAccumulationFailed;
        }

        #endregion

        /// <summary>
        /// Raised whenever any state reports a logic update, and also after the cooldown completes,
        /// whether or not the switch happened at once.
        /// </summary>
        public readonly UnityEvent onQuestsUpdated = new UnityEvent();

        /// <summary>
        /// Consulted only when the cooldown state completes; returning true switches states
        /// immediately instead of waiting for FinishCooldownStateIfCan.
        /// </summary>
        public Func<bool> canAutoFinishCooldown = () => { return false; };
        
        /// <summary>
        /// Set when the cooldown completed but could not auto-finish; FinishCooldownStateIfCan
        /// clears and consumes it.
        /// </summary>
        private bool readyToFininshCooldownState;

        // strategy pattern
        // how it will work
        // we have a special strategy for states: Cooldown, Tutorial and Quest
        // each strategy extends entity, called quest
        // this state manager process state mechanism
        // and send data to quest
        private readonly Dictionary<LaneQuestState, LaneQuestManagerState> states = new Dictionary<LaneQuestState, LaneQuestManagerState>();
        private LaneQuestState currentState;

        /// <summary>
        /// Registers one state object per LaneQuestState key, wires up their completion and update
        /// events, then enters the tutorial.
        /// </summary>
        public LaneQuestManager(IGameCore gameCore)
        {
            states.Add(LaneQuestState.Tutorial, new LaneQuestManagerTutorialState(gameCore));
            states.Add(LaneQuestState.WaitForNewQuests, new LaneQuestManagerCooldownState(gameCore));
            states.Add(LaneQuestState.ProgressAccumulation, new LaneQuestManagerCollectProgressState(gameCore));

            foreach (var state in states)
            {
                // Only the cooldown state gets the deferred-completion handling; every other state
                // switches as soon as it completes.
                if (state.Value is LaneQuestManagerCooldownState)
                {
                    state.Value.onStateCompleted.AddListener(() =>
                    {
                        if (canAutoFinishCooldown != null && canAutoFinishCooldown())
                        {
                            // cooldown state is too long

                            // instead of waiting next update, just call the state change
                            SwitchQuestState();
                        }
                        else
                        {
                            // mark flag for FinishCooldownStateIfCan
                            readyToFininshCooldownState = true;
                        }

                        onQuestsUpdated.Invoke();
                    });
                }
                else
                {
                    state.Value.onStateCompleted.AddListener(SwitchQuestState);
                }

                // Every state's logic updates reach listeners through the single onQuestsUpdated
                // event.
                state.Value.onQuestLogicUpdated.AddListener(onQuestsUpdated.Invoke);
            }

            // Begins in the tutorial with null data so the tutorial starts fresh; RestoreData can
            // afterwards move to a saved state.
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }

        public bool isCurentQuestTutorial
        {
            get { return currentState == LaneQuestState.Tutorial; }
        }

        /// <summary>
        /// Always reads from the currently active state, so its value changes after every switch.
        /// </summary>
        private LaneQuestPersistentData persistentData { get { return states[currentState].persistentData; } }

        public LaneQuestLogic GetCurrentLaneQuest()
        {
            return states[currentState].laneQuestLogic;
        }

        // old cooldown stage needs to finish wait-cooldown
        public bool FinishCooldownStateIfCan()
        {
            // Checks and clears the flag under one lock so two callers cannot both trigger the
            // switch.
            lock (this)
            {
                // Succeeds only while in WaitForNewQuests and after the cooldown has actually
                // completed; in any other case nothing changes.
                if (currentState != LaneQuestState.WaitForNewQuests || readyToFininshCooldownState == false)
                {
                    return false;
                }

                readyToFininshCooldownState = false;

                SwitchQuestState();

                return true;
            }
        }

        /// <summary>
        /// Chooses the successor from the current key: Tutorial or ProgressAccumulation go to
        /// WaitForNewQuests, and WaitForNewQuests goes to ProgressAccumulation.
        /// </summary>
        private void SwitchQuestState()
        {
            LaneQuestState nextState = (currentState == LaneQuestState.Tutorial) || (currentState == LaneQuestState.ProgressAccumulation)
                                        ? LaneQuestState.WaitForNewQuests
                                        : LaneQuestState.ProgressAccumulation;

            // The outgoing state's data is read before the switch so the next state can continue
            // from it.
            var currentLaneQuestState = states[currentState];
            SwitchQuestState(nextState, currentLaneQuestState.persistentData);
        }

        private void SwitchQuestState(LaneQuestState next, LaneQuestPersistentData data)
        {
            // Release must come before currentState changes, so the old state is shut down before
            // the new one starts with the data.
            states[currentState].Release();
            currentState = next;
            states[currentState].Start(data);
        }

        /// <summary>
        /// Resumes in whichever state the saved data records, starting it with that data.
        /// </summary>
        public void RestoreData(LaneQuestPersistentData laneQuestPersistentData)
        {
            SwitchQuestState(laneQuestPersistentData.questState, laneQuestPersistentData);
        }

        public LaneQuestPersistentData GetPersistentData() 
        {
            return persistentData;
        }

        /// <summary>
        /// Fast-forwards only the active state's timer; for example, a 90-minute span becomes 5400f
        /// seconds.
        /// </summary>
        public void PushTimer(TimeSpan timeSpan)
        {
            LaneQuestManagerState questManagerState = states[currentState];
            questManagerState.FastForwardTimer((float)timeSpan.TotalSeconds);
        }

        /// <summary>
        /// Restarts the tutorial with null data, discarding the current state's progress.
        /// </summary>
        public void StartTutorialQuest()
        {
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }
    }
}
