/*
 * Drives one piece of estate equipment through its lifecycle, keeping all state in its
 * EquipmentData and reporting each change through StaticEvent. Equipment is assembled (on creation
 * or unlock) and must be confirmed before it becomes Idle. An exercise moves it from Idle through
 * WorkPending and Working, and finishing an exercise can cost HP and leave it Broken. A repair
 * then brings it back to Idle with fresh health. State changes go through the equipment manager.
 * Timed phases share assemblyEndTime and assemblyTotalTime and run as a single coroutine held in
 * currentJob on the game core, which Destroy and the skip methods stop.
 */
using Core;
using Core.Analytics;
using Core.EventSystem;
namespace Logic.Estate
{
    using System;
    using System.Collections;
    using Data;
    using Data.Estate;
    using Data.Estate.Info;
    using Data.Estate.Static;
    using Data.Person;
    using Data.Room;
    using Events;
    using Logic.Persons;
    using UnityEngine;
    public class Equipment : IEquipmentInfo
    {
        /// <summary>
        /// The running assembly or repair coroutine, or null. It is cleared before completion so
        /// Destroy and the skips never stop a finished job.
        /// </summary>
        private IEnumerator currentJob = null;

        public Equipment( IEquipmentManager equipmentManager, EquipmentData data )
        {
            this.equipmentManager = equipmentManager;
            this.data = data;
            this.showAtLevel = 0;
            this.currentJob = null;
        }

        /// <summary>
        /// showAtLevel only has an effect for static equipment; see meetsLevelRequirement.
        /// </summary>
        public Equipment( IEquipmentManager equipmentManager, EquipmentData data, int showAtLevel )
        {
            this.equipmentManager = equipmentManager;
            this.data = data;
            this.showAtLevel = showAtLevel;
            this.currentJob = null;
        }

        public int id { get { return this.data.id; } }
        public EstateType estateType { get { return this.data.estateType; } }
        public EquipmentPlacement placement { get { return this.data.placement; } }
        public EquipmentState state { get { return this.data.state; } }
        public string roomName { get { return this.data.roomName; } }
        public string staticEquipmentName { get { return this.data.staticEquipmentName; } }
        public int occupantCharacterId { get { return this.data.occupantCharacterId; } }
        public float assemblyTotalTime { get { return this.data.assemblyTotalTime; } }
        public DateTime assemblyEndTime { get { return this.data.assemblyEndTime; } }
        public int health { get { return this.data.health; } }
        public int upgradeLevel { get { return this.data.upgradeLevel; } }
        public bool isOccupied { get { return this.data.isOccupied; } }
        public bool isUsable { get { return this.data.isUsable; } }
        public bool isPotentiallyAvailableForUse { get { return this.data.isPotentiallyAvailableForUse; } }
        public bool isSelectable { get { return this.data.isSelectable; } }
        public bool isEditable { get { return this.data.isEditable; } }
        public bool canSellOrStore { get { return this.data.canSellOrStore; } }
        public bool isStatic { get { return this.data.isStatic; } }
        public bool isBroken { get { return this.data.isBroken; } }
        public bool isRepairing { get { return this.data.isRepairing; } }
        public bool isInDelivery { get { return this.data.isInDelivery; } }
        public bool affectsStyle { get { return this.data.affectsStyle; } }
        public bool isLocked { get { return this.data.isLocked; } }
        public StaticEquipmentID staticEquipmentId { get { return this.data.staticEquipmentId; } }

        public EquipmentData data { get; private set; }

        public IEquipmentManager equipmentManager { get; private set; }

        private int showAtLevel { get; set; }

        /// <summary>
        /// True for non-static equipment and for a showAtLevel of zero or less; otherwise the
        /// player level must reach showAtLevel. For example, showAtLevel 5 with player level 4
        /// gives false.
        /// </summary>
        public bool meetsLevelRequirement { get { return !this.isStatic || this.showAtLevel <= 0 || ( this.equipmentManager.gameCore.playerProfile.level >= this.showAtLevel ); } }

        public virtual void OnPostCreate()
        {
            // New equipment starts assembling at once, and the birth event (restored false) is
            // sent inside StartAssembly before the assembly-start event.
            this.StartAssembly( () => StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send( this, false ) );
        }

        /// <summary>
        /// Resumes timed phases after loading: a job whose end time has passed, or that has no end
        /// time, completes at once; otherwise its coroutine is restarted.
        /// </summary>
        public virtual void OnPostLoad()
        {
            if ( this.data.state == EquipmentState.Assembling )
            {
                // Rebuilds a missing total time from the time left, at least 1 second. For
                // example, 30 seconds left gives 30, and an end time already passed gives 1.
                if ( this.data.assemblyTotalTime == 0f ) { this.data.assemblyTotalTime = Math.Max( 1f, ( float )(this.data.assemblyEndTime - DateTime.UtcNow).TotalSeconds ); }
                if ( this.data.assemblyEndTime == DateTime.MinValue || DateTime.UtcNow >= this.data.assemblyEndTime )
                {
                    this.AssemblyComplete( false );
                }
                else
                {
                    this.currentJob = this.AssemblyJob();
                    this.equipmentManager.gameCore.StartCoroutine( this.currentJob );
                }
            }
            else if ( this.data.state == EquipmentState.Repairing )
            {
                if ( this.data.assemblyTotalTime == 0f ) { this.data.assemblyTotalTime = Math.Max( 1f, ( float )(this.data.assemblyEndTime - DateTime.UtcNow).TotalSeconds ); }
                // DateTime.MinValue is the "no end time" marker that AssemblyComplete and
                // RepairComplete write, so it counts as finished.
                if ( this.data.assemblyEndTime == DateTime.MinValue || DateTime.UtcNow >= this.data.assemblyEndTime )
                {
                    this.RepairComplete();
                }
                else
                {
                    this.currentJob = this.RepairJob();
                    this.equipmentManager.gameCore.StartCoroutine( this.currentJob );
                }
            }
            else if ( this.data.state == EquipmentState.Broken )
            {
                // initial broken state after load: request repair again
                StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send( this );
            }
        }

        /// <summary>
        /// Only stops a running coroutine; the data and state are left as they are.
        /// </summary>
        public virtual void Destroy()
        {
            if ( this.currentJob != null )
            {
                this.equipmentManager.gameCore.StopCoroutine( this.currentJob );
                this.currentJob = null;
            }
        }

        public virtual void StartPendingExercise( Person person, Exercise exercise )
        {
            // Reserves the equipment only from Idle; in any other state the call does nothing.
            if ( this.data.state == EquipmentState.Idle )
            {
                this.equipmentManager.SetEquipmentState( this, EquipmentState.WorkPending );

                StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Send( this );
            }
        }

        public virtual void SwitchPendingExercise( Exercise exercise )
        {
            if ( this.data.state == EquipmentState.WorkPending )
            {
                StaticEvent<EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>.Send( this );
            }
        }

        public virtual void StartExercise( Person person, bool restored )
        {
            // A restored call may also continue an exercise that was already Working, for example
            // after loading, without changing the state again.
            if ( this.data.state == EquipmentState.WorkPending || ( restored && this.data.state == EquipmentState.Working ) )
            {
                this.data.occupantCharacterId = person.id;

                if ( this.data.state == EquipmentState.WorkPending )
                    this.equipmentManager.SetEquipmentState( this, EquipmentState.Working );

                // The animation comes from the person's current workout exercise, not from a
                // parameter, and the speed is always 1.
                StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, bool, int, float>.Send( this, restored, person.workoutExercise.equipmentSubAnimation, 1.0f );
            }
        }

        public virtual void SwitchExercise( Exercise newExercise )
        {
            if ( this.data.state == EquipmentState.Working )
            {
                StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Send( this, newExercise.equipmentSubAnimation, 1.0f );
            }
        }

        public virtual void EndExercise( Exercise exercise, bool abort = false )
        {
            if ( this.data.state == EquipmentState.Working )
            {
                // The occupant is cleared even on abort; an aborted exercise leaves the state
                // Working and sends no event.
                this.data.occupantCharacterId = PersonData.InvalidId;

                if ( !abort )
                {
                    if ( this.data.estateType.itemType == EstateItemType.Exercise )
                    {
                        // Reduce HP
                        int exerciseTier = this.data.estateType.GetExerciseTier( exercise );
                        var costsArray   = this.equipmentManager.useHPCosts;

                        if ( costsArray.Length == 0 )
                        {
                            Debug.LogErrorFormat( "Missing Equipments usage HP costs in Equipment Manager!" );
                        }

                        if ( exerciseTier >= 0 && exerciseTier < costsArray.Length )
                        {
                            var hpCosts = costsArray[ exerciseTier ];

                            // When min is not below max, exactly min is taken off; otherwise the
                            // cost is random with max included, because the integer Random.Range
                            // excludes its upper bound. For example, min 3 and max 5 takes 3, 4 or
                            // 5.
                            if ( hpCosts.minHPCost >= hpCosts.maxHPCost )
                            {
                                this.data.health -= hpCosts.minHPCost;
                            }
                            else if ( hpCosts.minHPCost < hpCosts.maxHPCost )
                            {
                                this.data.health -= UnityEngine.Random.Range( hpCosts.minHPCost, hpCosts.maxHPCost + 1 );
                            }

                            // Health is clamped at 0, and reaching 0 breaks the equipment.
                            if ( this.data.health <= 0 )
                            {
                                this.data.health = 0;

                                this.equipmentManager.SetEquipmentState( this, EquipmentState.Broken );
                            }
                            else
                            {
                                this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );
                            }
                        }
                        else
                        {
                            this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );
                        }
                    }
                    else
                    {
                        this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );
                    }

                    StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Send( this );

                    // The end event is sent before the repair request, so listeners see the
                    // exercise end first.
                    if ( this.data.isBroken )
                    {
                        StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send( this );
                    }
                }
            }
        }

        public virtual void CancelPendingExercise( Exercise exercise, bool abort = false )
        {
            // With abort set, the pending slot is still released to Idle, but no cancel event is
            // sent.
            if ( this.data.state == EquipmentState.WorkPending )
            {
                this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );

                if ( !abort )
                {
                    StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment>.Send( this );
                }
            }
        }

        public virtual void SkipAssembly()
        {
            // Skipping needs an assembly with a real end time still in the future.
            if ( this.data.state == EquipmentState.Assembling && this.data.assemblyEndTime != DateTime.MinValue && (this.data.assemblyEndTime - DateTime.UtcNow > TimeSpan.Zero) )
            {
                // Remaining seconds rounded to the nearest whole second; for example, 12.6 seconds
                // left gives 13.
                int     round10Seconds = Mathf.RoundToInt( ( float )(this.data.assemblyEndTime - DateTime.UtcNow).TotalSeconds );

                int     sportPoints = DynamicPrice.GetSkipCost( round10Seconds );
                // A cost of zero or less makes the skip free; otherwise the player must be able to
                // pay that many bucks.
                if ( sportPoints <= 0 || this.equipmentManager.gameCore.playerProfile.SpendMoney( new Cost(Cost.CostType.BucksOnly, sportPoints, 1), new Analytics.MoneyInfo( "Skip", "Assembly" ), false))
                {
                    // The coroutine is stopped first so it cannot complete the assembly a second
                    // time.
                    if ( this.currentJob != null )
                    {
                        this.equipmentManager.gameCore.StopCoroutine( this.currentJob );
                        this.currentJob = null;
                    }

                    this.AssemblyComplete( true );
                }
            }
        }

        public virtual bool RepairEquipmentRequest( Cost repairCost, int repairResourcesAvailable, float timeSeconds )
        {
            if ( this.isBroken )
            {
                // When a positive resource cost exceeds the resources available, the whole repair
                // is paid in bucks at the resource's bucks price instead. For example, cost 10
                // with 4 available switches to bucks.
                Cost finalCost = ( repairCost.value > 0 && repairCost.value > repairResourcesAvailable ) ? new Cost( Cost.CostType.BucksOnly, Cost.RecourcePriceInFitbucks( repairCost.resourceType ), 1 ) : repairCost;

                // Returns false without changing anything when the equipment is not broken or the
                // payment fails.
                if ( finalCost.value <= 0 || this.equipmentManager.gameCore.playerProfile.SpendMoney( finalCost, new Analytics.MoneyInfo( "Repair", this.data.estateType.locNameId ), false ) )
                {
                    this.equipmentManager.SetEquipmentState( this, EquipmentState.Repairing );

                    // Repair reuses the assembly time fields, so OnPostLoad and RepairJob read the
                    // same end time.
                    this.data.assemblyTotalTime = timeSeconds;
                    this.data.assemblyEndTime = DateTime.UtcNow + TimeSpan.FromSeconds( timeSeconds );

                    this.currentJob = this.RepairJob();
                    this.equipmentManager.gameCore.StartCoroutine( this.currentJob );

                    StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Send( this );

                    return true;
                }
            }

            return false;
        }

        public virtual void SkipRepairEquipmentRequest()
        {
            // Free and immediate; the running repair job is stopped and new health is rolled at
            // once.
            if ( this.isRepairing )
            {
                if ( this.currentJob != null )
                {
                    this.equipmentManager.gameCore.StopCoroutine( this.currentJob );

                    this.currentJob = null;
                }

                this.RepairComplete();
            }
        }

        public virtual void ConfirmAssemblyComplete()
        {
            // Moves to Idle with no check of the current state.
            this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );

            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Send( this );
        }

        public virtual bool UnlockRequest()
        {
            if ( this.isLocked )
            {
                // The unlock event is sent inside StartAssembly, so listeners see the Assembling
                // state and its end time before the assembly-start event.
                this.StartAssembly( () => StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Send( this ) );

                return true;
            }

            return false;
        }

        private IEnumerator AssemblyJob()
        {
            // Yields once so the wait begins on a later frame.
            yield return null;

            yield return new WaitUntil( () => DateTime.UtcNow >= this.data.assemblyEndTime );

            // Cleared before completing so currentJob never points at a finished coroutine.
            this.currentJob = null;

            this.AssemblyComplete( false );
        }

        private IEnumerator RepairJob()
        {
            yield return null;

            yield return new WaitUntil( () => DateTime.UtcNow >= this.data.assemblyEndTime );

            this.currentJob = null;

            this.RepairComplete();
        }

        /// <summary>
        /// Sets Assembling and the end time from the estate type, runs the callback, and starts the
        /// timed job only when the assembly time is positive.
        /// </summary>
        private void StartAssembly(Action intermediateDelegate)
        {
            this.equipmentManager.SetEquipmentState( this, EquipmentState.Assembling );
            this.data.assemblyTotalTime = ( float )this.data.estateType.assemblyTime.TotalSeconds;
            this.data.assemblyEndTime = DateTime.UtcNow + this.data.estateType.assemblyTime;

            // To call callback before assembly event, else listeners will not have updated info
            if ( intermediateDelegate != null )
                intermediateDelegate();

            // If estate don't need assembling, skip assembly!
            if ( this.data.estateType.assemblyTime > TimeSpan.Zero )
            {
                this.currentJob = this.AssemblyJob();
                this.equipmentManager.gameCore.StartCoroutine( this.currentJob );
            }

            StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Send( this );

            // A zero or negative assembly time completes in the same call, right after the start
            // event.
            if ( this.data.estateType.assemblyTime <= TimeSpan.Zero )
            {
                this.AssemblyComplete( false );
            }
        }

        private void AssemblyComplete( bool skipped )
        {
            this.data.assemblyTotalTime = 0f;
            // DateTime.MinValue marks "no end time" for OnPostLoad and SkipAssembly.
            this.data.assemblyEndTime = DateTime.MinValue;
            // Completion stops at AssemblyComplete; ConfirmAssemblyComplete is what moves the
            // equipment to Idle.
            this.equipmentManager.SetEquipmentState( this, EquipmentState.AssemblyComplete );

            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Send( this, skipped );
        }

        private void RepairComplete()
        {
            int a = equipmentManager.minHP;
            int b = equipmentManager.maxHP;
            // Equal bounds give exactly max, a lower min gives a random value with max included,
            // and reversed bounds fall back to the manager's initialHP.
            if ( a == b ) { this.data.health = b; }
            else if ( a < b ) { this.data.health = UnityEngine.Random.Range( a, b + 1 ); }
            else { this.data.health = equipmentManager.initialHP; }

            this.data.assemblyTotalTime = 0f;
            this.data.assemblyEndTime = DateTime.MinValue;
            this.equipmentManager.SetEquipmentState( this, EquipmentState.Idle );

            StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Send( this );
        }
    }
}
