/*
 * Defines a background person that the player can neither select nor control. When created, it
 * goes straight into a leave routine: it walks from the passerby spawn zone to the despawn zone
 * inside a delegate task, and that task asks PersonManager to kill it. It has no lobby or idle
 * zone. After loading, it only gets an idle task.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using UnityEngine;
using Debug = GalraLio.Debug;

#pragma warning disable 649

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonPasserby : Person
    {
        public static readonly string passerbySpawnRoomZoneName = "passerby_spawn";

        public static readonly string passerbyDespawnRoomZoneName = "passerby_despawn";

        public override string spawnRoomZoneName =>
            passerbySpawnRoomZoneName;

        public override string despawnRoomZoneName =>
            passerbyDespawnRoomZoneName;

        public override string lobbyRoomZoneName => string.Empty;

        public override string idleZoneName => string.Empty;


        public override bool isSelectable => false;


        public override bool isPlayerControllable => false;

        public PersonPasserby(PersonData personData)
            : base(personData)
        {
        }

        /// <summary>
        /// Acts only as the non-strict fallback. It matches data whose exact type is the base
        /// PersonData, so any subclass of PersonData, or any strict lookup, returns null.
        /// </summary>
        public static Person Instantiate(PersonData personData, bool strict)
        {
            if (!strict && personData.GetType() == typeof(PersonData))
            {
                return new PersonPasserby(personData);
            }

            return null;
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetTask(new TaskIdle());
            EnterRoom((EntranceMode?) entranceMode);
        }

        /// <summary>
        /// Unlike OnPostCreate, loading does not call EnterRoom, so the walk to the despawn zone is
        /// not started again here.
        /// </summary>
        public override void OnLoaded()
        {
            SetTask(new TaskIdle());
        }

        /// <summary>
        /// Overrides room entry so that it becomes leaving. The state is set to Entering, then a
        /// single interruptible task replaces the current one.
        /// </summary>
        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            ChangeState(PersonState.Entering);
            // Captures this person's id so that the kill request targets this passerby when the
            // delegate task is activated.
            Action<Task> delKill = delegate(Task task) { PersonManager.KillCharacterRequest(id); };
            var LeaveTask = new TaskDelegate(new TaskDelegate.Settings
                {
                    isInterruptable = task => true,
                    onActivated = delKill
                });
            // The walk uses the caller's movement settings when given, and otherwise the passerby
            // walking balance from the data tables.
            LeaveTask.AddTask(this,
                    new TaskGoto(new ZoneDestination(passerbyDespawnRoomZoneName),
                        movementSettings ?? DataTables.instance.balanceData.Characters.Movement.PasserbyWalking));
            SetTask(LeaveTask);
        }
    }
}
