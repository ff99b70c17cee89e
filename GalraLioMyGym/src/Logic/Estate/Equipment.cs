/*
 * Implements one piece of gym equipment as a state machine over an EquipmentData record: Init
 * attaches the data, then OnPostCreate (new item) or OnPostLoad (restored item) starts or resumes
 * its timed work. Assembly and repair share one countdown, stored as assemblyTotalTime and
 * assemblyEndTime; coroutines held in currentJob wait for it to expire, and the skip members let
 * the player shorten or finish it. Exercise calls move the item between Idle, WorkPending and
 * Working, and wear down its health until it breaks. Every transition goes through ChangeState,
 * which saves and broadcasts, and the static event classes at the end carry these notifications to
 * listeners.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using GalraLio.Utils;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Data.Estate.Static;

namespace GalraLio.MyGym.Logic.Estate
{
	public class Equipment : IEquipmentInfo, ISkippable, ITimedProcess
	{
		//INJECTIONS
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public EquipmentStateChanged EquipmentStateChanged { get; set; }
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }
		[Inject] public SaveRequested SaveRequested { get; set; }
		[Inject] public Game Game { get; set; }
		[Inject] public LogicAdvertisements LogicAdvertisements { get; set; }
		[Inject] public ISkipStrategy SkipStrategy { get; set; }
		[Inject] public IDateTime DateTime { get; set; }
		
		//MODEL
		public int id => data.id;
		public EstateType estateType => data.estateType;
		public EquipmentPlacement placement => data.placement;
		public EquipmentState state => data.state;
		public RoomType roomName => data.roomName;
		public string staticEquipmentName => data.staticEquipmentName;
		public int occupantCharacterId => data.occupantCharacterId;
		public float assemblyTotalTime => data.assemblyTotalTime;
		public DateTime assemblyEndTime => data.assemblyEndTime;
		public int health => data.health;
		public int upgradeLevel => data.upgradeLevel;
		public bool isOccupied => data.isOccupied;
		public bool isUsable => data.isUsable;
		public bool isPotentiallyAvailableForUse => data.isPotentiallyAvailableForUse;
		public bool isSelectable => data.isSelectable;
		public bool isEditable => data.isEditable;
		public bool canSellOrStore => data.canSellOrStore;
		public bool isStatic => data.isStatic;
		public bool isBroken => data.isBroken;
		public bool isRepairing => data.isRepairing;
		public bool isInDelivery => data.isInDelivery;
		public bool affectsStyle => data.affectsStyle;
		public bool isLocked => data.isLocked;
		public StaticEquipmentID staticEquipmentId => data.staticEquipmentId;
		

		//CUSTOM LOGIC
		public bool meetsLevelRequirement => !isStatic || showAtLevel <= 0 || PlayerProfile.level >= showAtLevel;
		public EquipmentFixedMessage LatestFixedMessage { get; set; }

		//UTILS
		protected EquipmentData data { get; set; }
		/// <summary>
		/// The coroutine running the current assembly or repair countdown. It is kept so that
		/// completion, skipping and Destroy can stop it, and so the timer cannot fire a second
		/// time.
		/// </summary>
		private IEnumerator currentJob;
		/// <summary>
		/// When set through SkipSettings, this replaces the manager's assembly or repair skip
		/// settings regardless of state.
		/// </summary>
		private ISkipSettings customSkipSettings;
		private int showAtLevel;
		
		public void SetPlacement(EquipmentPlacement placement)
		{
			data.placement = placement;
		}

		/// <summary>
		/// Exposes this item as skippable only while a countdown state is active, and returns null
		/// otherwise.
		/// </summary>
		public ISkippable Skippable => state == EquipmentState.Assembling || state == EquipmentState.Repairing ? (ISkippable) this : null;
		
		public bool CanDoExercise(Exercise exercise)
		{
			return exercise.equipment == estateType;
		}
		
		private Exercise currentExercise;

		#region [ISkippable]
		/// <summary>
		/// An assemblyEndTime of MinValue means no countdown is set (completion resets it to that),
		/// so skipping is disabled even inside a timed state.
		/// </summary>
		public SkipMode SkipMode => (state == EquipmentState.Assembling || state == EquipmentState.Repairing) 
			&& assemblyEndTime != DateTime.MinValue 
			? SkipStrategy.GetSkipMode(SkipSettings, TimeLeft)
			: SkipMode.Disabled;
			
		public ISkipSettings SkipSettings 
		{
			get
			{
				// Outside Assembling, the repair settings are returned, including in states with
				// no timer.
				return customSkipSettings ?? (
					state == EquipmentState.Assembling
						? EquipmentManager.AssemblySkipSettings
						: EquipmentManager.RepairSkipSettings);
			}
			set => customSkipSettings = value;
		}

		public string SkipContextTag => state == EquipmentState.Assembling
			? "Assembly"
			: (state == EquipmentState.Repairing ? "Repair" : null);
		public DateTime EndTime => assemblyEndTime;
		/// <summary>
		/// An end time of MaxValue marks an endless countdown: both TotalTime and TimeLeft report
		/// float.MaxValue instead of computing a span.
		/// </summary>
		public float TotalTime => assemblyEndTime == DateTime.MaxValue ? float.MaxValue : assemblyTotalTime;
		public float TimeLeft => assemblyEndTime == DateTime.MaxValue
			? float.MaxValue
			: (float) (assemblyEndTime - DateTime.UtcNow).TotalSeconds;

		/// <summary>
		/// An endless countdown has no skip cost (null). Otherwise the remaining seconds are
		/// rounded to an int, e.g. 12.6 s becomes 13, before being priced by the strategy.
		/// </summary>
		public ItemPrice SkipCost => (state == EquipmentState.Assembling || state == EquipmentState.Repairing) 
			? (assemblyEndTime == DateTime.MaxValue) ? null : SkipStrategy.GetSkipCost(SkipSettings, Mathf.RoundToInt(TimeLeft))
			: null;
		
		#endregion

		/// <summary>
		/// Must run before any other member, since every model property reads data.
		/// </summary>
		public void Init(EquipmentData data, int showAtLevel = 0)
		{
			this.data = data;
			this.showAtLevel = showAtLevel;
		}
		
		/// <summary>
		/// The delegate passed to StartAssembly fires after the state is already Assembling but
		/// before the start event. A new item is therefore announced as born with restored = false.
		/// </summary>
		public virtual void OnPostCreate()
		{
			data.state = EquipmentState.Assembling;
			StartAssembly(intermediateDelegate: () => EquipmentBirthEvent.Send(this, false));
		}

		/// <summary>
		/// Resumes whatever countdown was saved, measuring against loadTimeUTC rather than the
		/// frame clock. An expired or cleared end time completes the work at once, and a broken
		/// item re-raises its repair request.
		/// </summary>
		public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			if(data.state == EquipmentState.Assembling)
			{
				if(data.assemblyTotalTime <= 0f)
				{
					// Older saves may lack a total time, so it is rebuilt from the remaining span.
					// An end 90 s away gives 90; an end already past gives a negative span that is
					// clamped to 1.
					data.assemblyTotalTime = Math.Max(1f, (float)(data.assemblyEndTime - loadTimeUTC).TotalSeconds);
				}
				if(data.assemblyEndTime == DateTime.MinValue || loadTimeUTC >= data.assemblyEndTime)
				{
					// This completion is reported as not skipped.
					AssemblyComplete(false);
				}
				else
				{
					currentJob = AssemblyJob();
					Coroutiner.StartCoroutine(currentJob);
				}
			}
			else if(data.state == EquipmentState.Repairing)
			{
				if(data.assemblyTotalTime <= 0f)
				{
					data.assemblyTotalTime = Math.Max(1f, (float)(data.assemblyEndTime - loadTimeUTC).TotalSeconds);
				}
				if(data.assemblyEndTime == DateTime.MinValue || loadTimeUTC >= data.assemblyEndTime)
				{
					RepairComplete();
				}
				else
				{
					currentJob = RepairJob();
					Coroutiner.StartCoroutine(currentJob);
				}
			}
			else if(data.state == EquipmentState.Broken)
			{
				EquipmentRepairRequiredEvent.Send(this);
			}
		}

		/// <summary>
		/// Stops a pending countdown so it cannot fire on a discarded item. The saved data is left
		/// untouched.
		/// </summary>
		public virtual void Destroy()
		{
			if(currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}
		}
		
		/// <summary>
		/// Only a countdown with a real end time (neither MinValue nor MaxValue) can be skipped;
		/// all other cases return Failed without saving. Every non-Failed outcome dispatches a
		/// save.
		/// </summary>
		public virtual async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings)
		{
			if((state == EquipmentState.Assembling || state == EquipmentState.Repairing) 
				&& assemblyEndTime != DateTime.MinValue && assemblyEndTime != DateTime.MaxValue)
			{
				// TimeLeft is captured once here, so the reduction below uses the value the
				// strategy was asked about.
				ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
				float currentSkipTimeLeft = TimeLeft;
				SkipResult tryResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
				switch(tryResult)
				{
					case SkipResult.Failed:
						Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
						return SkipResult.Failed;

					case SkipResult.Skipped:
						if(state == EquipmentState.Assembling)
						{
							AssemblyComplete(true);
						}
						else
						{
							RepairComplete();
						}
						break;

					case SkipResult.TimeReduced:
						// Shortens both the total and the end time by a share of the remaining
						// time. With SkipRatio 0.5 and 600 s left, delta is 300: the end moves 300
						// s earlier and the running coroutine sees the new end time.
						float delta = currentSkipSettings.SkipRatio * currentSkipTimeLeft;
						data.assemblyTotalTime -= delta;
						data.assemblyEndTime -= TimeSpan.FromSeconds(delta);
						break;
				}
				SaveRequested.Dispatch(SaveType.OnThisFrame);
				return tryResult;
			}
			return SkipResult.Failed;
		}

		/// <summary>
		/// Returns true if request was successful
		/// </summary>
		public virtual bool RepairEquipmentRequest(ItemPrice repairCost, int repairResourcesAvailable, float timeSeconds, 
			bool repairInThisFrame = false)
		{
			// Precondition: repairCost must contain at least one resource, since First throws on
			// an empty list.
			Resource repairPriceResource = repairCost.Resources.First();
			
			if(isBroken)
			{
				ItemPrice repairPrice;
				
				//check if player has resources from friends
				if(repairPriceResource.Amount > 0 && repairPriceResource.Amount > repairResourcesAvailable)
				{
					//no from friends for this equipment, so purchase with fitbucks then
					repairPrice = new ItemPrice(
						CurrencyExt.Of<FitBucks>(CurrencyExchange.PriceInFitbucks(repairPriceResource.Type)), 0);
				}
				else
				{
					repairPrice = repairCost;
				}
				
				// Nothing changes unless the payment succeeds; a failed spend returns false and
				// leaves the item Broken.
				if(PlayerProfile.SpendMoney(repairPrice, new SpendingInfo("Repair", data.estateType.locNameId)))
				{
					data.assemblyTotalTime = timeSeconds;
					data.assemblyEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(timeSeconds);
					// The job starts before the state changes, so the StartRepair analytics and
					// event see a running timer.
					currentJob = RepairJob();
					Coroutiner.StartCoroutine(currentJob);

					ChangeState(EquipmentState.Repairing);
					if(repairInThisFrame)
					{
						// Finishing in the same frame goes through RepairComplete, which also
						// stops the job just started.
						RepairComplete();
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The AssemblyComplete state waits here for this confirmation before the item becomes Idle
		/// and usable; any other state only logs a warning.
		/// </summary>
		public virtual void ConfirmAssemblyComplete()
		{
			if(data.state == EquipmentState.AssemblyComplete)
			{
				ChangeState(EquipmentState.Idle);
				EquipmentAssemblyCompleteConfirmedEvent.Send(this);
			}
			else
			{
				Debug.LogWarning($"Wrong state ({data.state}) for equipment #{id} (Estate type id: {data.estateType.id}), when trying to complete assembly.");
			}
		}

		public virtual bool UnlockRequest()
		{
			if(isLocked)
			{
				// Unlocking reuses the assembly countdown, with the estate type's full assembly
				// time.
				StartAssembly(intermediateDelegate: () => EquipmentStartUnlockingEvent.Send(this));
				return true;
			}
			return false;
		}
		
		public void Upgrade()
		{
			// Saves immediately, and the event carries the new level.
			data.upgradeLevel++;
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			EquipmentUpgradedEvent.Send(this, upgradeLevel);
		}
		
		/// <summary>
		/// Reserves the item for an exercise. ignoreState allows this from any state, overwriting
		/// whatever state was current.
		/// </summary>
		public bool SchedulePendingExercise(bool ignoreState = false)
		{
			if(data.state == EquipmentState.Idle || ignoreState)
			{
				ChangeState(EquipmentState.WorkPending);

				EquipmentStartPendingExerciseEvent.Send(this);
				return true;
			}
			return false;
		}
		
		public bool StartPendingExercise(Person person, float speed, Exercise exercise)
		{
			return StartPendingExercise(person.id, exercise, speed);
		}
		
		/// <summary>
		/// No state check is made here: the occupant, the Working state and the exercise (later
		/// used for HP cost) are set unconditionally.
		/// </summary>
		public bool StartPendingExercise(int personId, Exercise exercise, float speed)
		{
			data.occupantCharacterId = personId;
			ChangeState(EquipmentState.Working);
			currentExercise = exercise;
			EquipmentStartExerciseEvent.Send(this, exercise.equipmentSubAnimation, speed);
			return true;
		}

		/// <summary>
		/// In WorkPending, newExercise and speed are not used; only a Working item receives the new
		/// animation and speed.
		/// </summary>
		public bool SwitchExercise(Exercise newExercise, float speed)
		{
			if(data.state == EquipmentState.WorkPending)
			{
				EquipmentSwitchPendingExerciseEvent.Send(this);
				return true;
			}
			if(data.state == EquipmentState.Working)
			{
				EquipmentSwitchExerciseEvent.Send(this, newExercise.equipmentSubAnimation, speed);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Will decrease the hp and leave this equipment broken if the hp is 0
		/// Will return true if the action fitted the current equipment state
		/// </summary>
		public bool EndExercise()
		{
			// Before the game has started, a pending reservation is also ended. Setting Working
			// first makes that path pass through Working, so both kinds of caller then reach Idle
			// or Broken the same way.
			if(data.state == EquipmentState.Working || (state == EquipmentState.WorkPending && !Game.HasStarted))
			{
				ChangeState(EquipmentState.Working);
				
				data.occupantCharacterId = PersonData.InvalidId;
				if(data.estateType.itemType == EstateType.Subtype.Training)
				{
					// The exercise tier indexes useHPCosts. A tier outside the array applies no
					// wear.
					int tier = data.estateType.GetExerciseTier(currentExercise);
					var useHPCosts = EquipmentManager.useHPCosts;
					if(useHPCosts.Length == 0)
					{
						Debug.LogErrorFormat("Missing Equipments usage HP costs in Equipment Manager!");
					}
					if((tier >= 0) && (tier < useHPCosts.Length))
					{
						EquipmentUseHPCosts cost = useHPCosts[tier];
						if(cost.minHPCost >= cost.maxHPCost)
						{
							data.health -= cost.minHPCost;
						}
						else if(cost.minHPCost < cost.maxHPCost)
						{
							// Random.Range with int arguments excludes the maximum, hence the +1.
							// For min 2 and max 5, a loss of 2 to 5 inclusive.
							data.health -= UnityEngine.Random.Range(cost.minHPCost, cost.maxHPCost + 1);
						}
					}
				}

				currentExercise = null;

				// Health is clamped at zero. For example, 3 HP minus a cost of 4 gives -1, which
				// is stored as 0 and breaks the item.
				if(data.health <= 0)
				{
					data.health = 0;
					ChangeState(EquipmentState.Broken);
				}
				else
				{
					ChangeState(EquipmentState.Idle);
				}
				EquipmentEndExerciseEvent.Send(this);
				return true;
			}
			return false;
		}
		
		public bool CancelPendingExercise()
		{
			if(data.state == EquipmentState.WorkPending)
			{
				ChangeState(EquipmentState.Idle);

				EquipmentCancelPendingExerciseEvent.Send(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Frees the occupant without applying wear or sending an end-of-exercise event;
		/// state-change notifications still fire from ChangeState.
		/// </summary>
		public void AbortExercise()
		{
			if(data.state == EquipmentState.WorkPending || data.state == EquipmentState.Working)
			{
				data.occupantCharacterId = PersonData.InvalidId;
				ChangeState(EquipmentState.Idle);
			}
		}

		public void OnHelpRequested()
		{
			ChangeState(EquipmentState.BrokenHelpRequested);
		}

		/// <summary>
		/// force re-sends the state notifications even if the item is already in
		/// BrokenHelpReceived, so a second friend fix is still broadcast.
		/// </summary>
		public void OnFixedByFriend(EquipmentFixedMessage fixedMessage)
		{
			LatestFixedMessage = fixedMessage;
			ChangeState(EquipmentState.BrokenHelpReceived, true);
		}

		/// <summary>
		/// Completes repair from BrokenHelpReceived (or Repairing), which RepairComplete accepts.
		/// </summary>
		public void ConfirmFixing()
		{
			RepairComplete();
		}
		
		/// <summary>
		/// Unless forced, setting the current state is a no-op with no save or events. Otherwise it
		/// saves this frame, logs analytics for Broken and Repairing, and raises both the static
		/// event and the injected signal, which receives only the old state.
		/// </summary>
		protected void ChangeState(EquipmentState newState, bool force = false)
		{
			if(!force && state == newState) return;

			EquipmentState oldState = state;
			data.state = newState;
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			
			if(state == EquipmentState.Broken)
			{
				Analytics.GameEvent("EqBreak", new GameEventParam("equipmentName", estateType.locNameId)
					, new GameEventParam("Level", PlayerProfile.level)
					, new GameEventParam("Repairs in storage", EquipmentManager.repairResourcesAvailable)
					, new GameEventParam("Already broken equipment in gym", 
						EquipmentManager.Equipments.Count(t => t.Value.state == EquipmentState.Broken))
				);
				EquipmentRepairRequiredEvent.Send(this);
			}
			else if(state == EquipmentState.Repairing)
			{
				Analytics.GameEvent("StartRepair", new GameEventParam("equipmentName", estateType.locNameId)
					, new GameEventParam("Level", PlayerProfile.level)
					, new GameEventParam("Repairs in storage", EquipmentManager.repairResourcesAvailable)
				);
				EquipmentStartRepairEvent.Send(this);
			}
			EquipmentStateChangedEvent.Send(this, oldState, newState);
			EquipmentStateChanged.Dispatch(this, oldState);
		}
		
		private IEnumerator AssemblyJob()
		{
			// Waiting one frame first lets the caller finish its state change and event before the
			// end time is checked.
			yield return null;
			
			if(!Game.HasStarted) yield return new WaitUntil(() => Game.HasStarted);

			yield return new WaitUntil(() => DateTime.UtcNow >= data.assemblyEndTime);
			// Clearing currentJob before completing keeps AssemblyComplete from stopping the
			// coroutine that is calling it.
			currentJob = null;
			AssemblyComplete(skipped: false);
		}
		
		private IEnumerator RepairJob()
		{
			yield return null;
			
			if(!Game.HasStarted) yield return new WaitUntil(() => Game.HasStarted);

			yield return new WaitUntil(() => DateTime.UtcNow >= data.assemblyEndTime);
			currentJob = null;
			RepairComplete();
		}

		/// <summary>
		/// Order matters: timer fields, state Assembling, the caller's event, coroutine start,
		/// start event, and then instant completion when the time is zero or negative. Listeners
		/// therefore always see the start before the completion.
		/// </summary>
		private void StartAssembly(Action intermediateDelegate)
		{
			data.assemblyTotalTime = (float) data.estateType.assemblyTime.TotalSeconds;
			data.assemblyEndTime = DateTime.UtcNow + data.estateType.assemblyTime;
			ChangeState(EquipmentState.Assembling);
			
			intermediateDelegate?.Invoke();
			
			if(data.estateType.assemblyTime > TimeSpan.Zero)
			{
				currentJob = AssemblyJob();
				Coroutiner.StartCoroutine(currentJob);
			}
			EquipmentAssemblyStartEvent.Send(this);

			if(data.estateType.assemblyTime <= TimeSpan.Zero)
			{
				AssemblyComplete(false);
			}
		}

		private void AssemblyComplete(bool skipped)
		{
			// Guards against a second completion, e.g. a skip and the timer firing together, or an
			// item already completed.
			if(data.state != EquipmentState.Assembling) return;
			
			data.assemblyTotalTime = 0f;
			data.assemblyEndTime = DateTime.MinValue;
			if(currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}
			ChangeState(EquipmentState.AssemblyComplete);
			EquipmentAssemblyCompleteEvent.Send(this, skipped);
		}
		
		private void RepairComplete()
		{
			// For a repair completion both paid repair and a friend's fix are accepted; any other
			// state is ignored.
			if(data.state != EquipmentState.Repairing && data.state != EquipmentState.BrokenHelpReceived) return;

			int minHP = EquipmentManager.minHP;
			int maxHP = EquipmentManager.maxHP;

			// New health is maxHP when the bounds are equal, uniform in minHP to maxHP inclusive
			// when ordered (80 and 100 give 80 to 100), and initialHP when the bounds are
			// reversed.
			if(minHP == maxHP)
			{
				data.health = maxHP;
			}
			else if(minHP < maxHP)
			{
				data.health = UnityEngine.Random.Range(minHP, maxHP + 1);
			}
			else
			{
				data.health = EquipmentManager.initialHP;
			}
			// Resetting the end time to MinValue marks that no countdown is active, which disables
			// skipping.
			data.assemblyTotalTime = 0f;
			data.assemblyEndTime = DateTime.MinValue;
			if(currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}
			ChangeState(EquipmentState.Idle);
			EquipmentEndRepairEvent.Send(this);
		}
	}

	namespace Events
	{
		/// <summary>
		/// Raised with restored = false when OnPostCreate starts assembly. Each event class here
		/// repeats its delegate's parameters as the StaticEvent type arguments.
		/// </summary>
		public class EquipmentBirthEvent : StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>
		{
			public delegate void Delegate(Equipment equipment, bool restored);
		}
		
		/// <summary>
		/// Identifies the removed item by its id alone, not by the Equipment object.
		/// </summary>
		public class EquipmentDeathEvent : StaticEvent<EquipmentDeathEvent.Delegate, int>
		{
			public delegate void Delegate(int id);
		}
		
		/// <summary>
		/// Sent by ChangeState on every real or forced transition, carrying both the old and the
		/// new state.
		/// </summary>
		public class EquipmentStateChangedEvent : StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>
		{
			public delegate void Delegate(Equipment equipment, EquipmentState oldState, EquipmentState newState);
		}
		
		public class EquipmentSelectionEvent : StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>
		{
			public delegate void Delegate(Equipment equipment, bool selected);
		}

		public class EquipmentReselectionEvent : StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}

		public class EquipmentStartPendingExerciseEvent : StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}

		public class EquipmentSwitchPendingExerciseEvent : StaticEvent<EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}

		public class EquipmentCancelPendingExerciseEvent : StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}

		/// <summary>
		/// The int is the exercise's equipmentSubAnimation, and speed is passed through from the
		/// caller.
		/// </summary>
		public class EquipmentStartExerciseEvent : StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>
		{
			public delegate void Delegate(Equipment equipment, int exerciseAnimation, float speed);
		}

		public class EquipmentSwitchExerciseEvent : StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>
		{
			public delegate void Delegate(Equipment equipment, int exerciseAnimation, float speed);
		}
		
		public class EquipmentEndExerciseEvent : StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		public class EquipmentPreviewModeChangedEvent : StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		/// <summary>
		/// The bool carries whether the item can be sold or stored.
		/// </summary>
		public class EquipmentEditModeEvent : StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>
		{
			public delegate void Delegate(Equipment equipment, bool canSellOrStore);
		}
		
		public class EquipmentAssemblyStartEvent : StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		/// <summary>
		/// skipped is true only when assembly is finished through TrySkipAsync.
		/// </summary>
		public class EquipmentAssemblyCompleteEvent : StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>
		{
			public delegate void Delegate(Equipment equipment, bool skipped);
		}
		
		public class EquipmentAssemblyCompleteConfirmedEvent : StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		/// <summary>
		/// Raised both when the item breaks and when a broken item is loaded, so listeners must
		/// tolerate repeats.
		/// </summary>
		public class EquipmentRepairRequiredEvent : StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		public class EquipmentStartRepairEvent : StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
		
		public class EquipmentEndRepairEvent : StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>
		{
			public delegate void Delegate(Equipment equipment);
		}
	}
}
