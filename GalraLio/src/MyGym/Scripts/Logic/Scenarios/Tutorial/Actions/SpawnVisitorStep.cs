/*
 * Spawns a tutorial visitor in the club room, sends it to a lobby destination and stores its actor
 * in the actor variable. The visitor can be given exercise objectives built from two parallel FSM
 * arrays. Unlike most steps, this one does not finish on enter. OnUpdate polls until the visitor
 * is idle, optionally adds a task that never ends, and then finishes. Equipment editing is
 * switched off on spawn, and this step does not switch it back on.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;
using TaskDelegate = GalraLio.MyGym.Logic.Persons.Tasks.TaskDelegate;

namespace  GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SpawnVisitorStep : TutorialStep
    {
        [ArrayEditor(VariableType.Int)]
        public FsmArray ExercisesIterations;

        [ArrayEditor(VariableType.Int)]
        public FsmArray ExercisesEquipTypes;
        
        public bool ShowVisitorCard; // default value to false
        public bool ForbidWandering; // default value to false

        /// <summary>
        /// Set in OnEnter and polled in OnUpdate.
        /// </summary>
        private PersonVisitor person;

        public FsmGameObject actor;

        [Inject]
        public GalraLio.MyGym.Logic.Estate.IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public IPersonManager PersonManager { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public DataTables DataTables { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            object[] iterations = ExercisesIterations.Values;
            List<VisitorQuestObjectiveData> objectives = null;
            // With no iterations, objectives stays null and CreateVisitor receives null.
            if (ExercisesIterations != null && iterations.Any())
            {
                objectives = new List<VisitorQuestObjectiveData>();
                for (int i = 0; i < iterations.Length; i++)
                {
                    VisitorQuestObjectiveData d = new VisitorQuestObjectiveData();
                    d.type = VisitorQuestType.Exercise;
                    d.iterationsGoal = (int) iterations[i];
                    // ExercisesEquipTypes must have at least as many entries as
                    // ExercisesIterations. Entry i picks an estate type, and that type's first
                    // exercise becomes objective i. For example, iterations [5] with types [2]
                    // give one objective of 5 iterations of estateTypes[2].exercises[0].
                    d.exercise = DataTables.estateTypes[(int) ExercisesEquipTypes.Values[i]].exercises[0];
                    objectives.Add(d);
                }
            }
            person = PersonManager.CreateVisitor(RoomManager.GetRoomNameOfType(RoomType.Club),
                Person.EntranceMode.ImmediateEntranceFast, "visitor_spawn_tutorial", objectives);
            person.HaveVisitorCard = ShowVisitorCard;
            EquipmentManager.canEditEquip = false;

            CharacterDestination destination = new CharacterDestination("visitor_lobby_tutorial");
            // If the visitor has a goto task, it is redirected to the tutorial lobby destination.
            TaskGoto task = person.FindTask<TaskGoto>(true);
            task?.UpdateDestination(destination);
            // The actor is found by the visitor's id through the scene's BasePresenter and written
            // to the FSM variable for later steps.
            GameObject personActor =
                MonoBehaviour.FindObjectOfType<BasePresenter>().characterInteractionProvider.GetCharacterActor(person.id).gameObject;
            this.actor.Value = personActor;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (person.state == Data.Person.PersonState.Idle)
            {
                if (ForbidWandering)
                {
                    // This task reports Running on every update and allows interruption at any
                    // time, so it keeps the idle visitor busy until something else interrupts it.
                    TaskDelegate.Settings settings = new TaskDelegate.Settings()
                    {
                        isInterruptable = (task) => true,
                        onUpdate = (task, dt) => Task.UpdateResult.Running
                    };

                    person.AddTask(new TaskDelegate(settings));
                }
                
                // Finish is reached only once the visitor is idle, whether or not wandering is
                // forbidden.
                Finish();
            }
        }
    }
}
