/*
 * A background passer-by that nobody can select or control: it appears in the passer-by spawn
 * zone, walks to the despawn zone and is then removed. New passers-by get an idle task and enter
 * at once, while reloaded ones only get the idle task. Entering wraps a single walk to the despawn
 * zone in an interruptible delegate task. When that task's onActivated callback fires, it asks the
 * person manager to kill this character by id.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Persons {
	public class PersonPasserby : Person {
		public static readonly string passerbySpawnRoomZoneName = "passerby_spawn";
		public static readonly string passerbyDespawnRoomZoneName = "passerby_despawn";
		
		public PersonPasserby(IPersonManager personManager, PersonData personData) : base(personManager, personData) {}
		public override string spawnRoomZoneName => passerbySpawnRoomZoneName;
		public override string despawnRoomZoneName => passerbyDespawnRoomZoneName;
		/// <summary>
		/// Passers-by have no lobby or idle zone, so both names are empty.
		/// </summary>
		public override string lobbyRoomZoneName => string.Empty;
		public override string idleZoneName => string.Empty;
		public override bool isSelectable => false;
		public override bool isPlayerControllable => false;
		
		/// <summary>
		/// Returns null in strict mode. It also returns null for any data whose exact runtime type
		/// is not PersonData, so subclassed data such as trainer-client data is left for other
		/// factories.
		/// </summary>
		public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict) {
			if (strict || personData.GetType() != typeof(PersonData))
				return null;

			return new PersonPasserby(personManager, personData);
		}

		public override void OnPostCreate(EntranceMode entranceMode) {
			SetTask(new TaskIdle());
			EnterRoom(entranceMode);
		}

		public override void OnLoaded() {
			SetTask(new TaskIdle());
		}
		
		public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null) {
			ChangeState(PersonState.Entering);
			Action<Task> destroyTask = task => { personManager.KillCharacterRequest(id); };
			var sequence = new TaskDelegate(new TaskDelegate.Settings {
				isInterruptable = task => true,
				onActivated = destroyTask
			});
			// Uses the passer-by walking balance settings when the caller gives no movement
			// settings.
			sequence.AddTask(this, new TaskGoto(new CharacterDestination(passerbyDespawnRoomZoneName, 0f), movementSettings ?? DataTables.instance.balanceData.Characters.Movement.PasserbyWalking, true));
			SetTask(sequence);
		}
	}
}
