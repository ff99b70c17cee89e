/*
 * Tutorial step that spawns a club visitor with an optional scripted exercise quest and sends it
 * to the tutorial lobby zone. It stores the visitor's actor GameObject in the FSM variable actor.
 * OnEnter builds one exercise objective per entry of ExercisesIterations, pairing each with the
 * equipment type at the same index in ExercisesEquipTypes. It then creates the visitor and turns
 * equipment editing off. OnUpdate runs each frame until the visitor is idle, optionally gives it a
 * never-ending task, and then finishes.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using ArrayEditorAttribute = HutongGames.PlayMaker.ArrayEditorAttribute;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SpawnVisitorStep : TutorialStep
    {
        [ArrayEditor(VariableType.Int, "", 0, 0, 3)] public FsmArray ExercisesIterations;
        /// <summary>
        /// Each entry is an index into DataTables.estateTypes; entry i is paired with iterations
        /// entry i.
        /// </summary>
        [ArrayEditor(VariableType.Int, "", 0, 0, 3)] public FsmArray ExercisesEquipTypes;
        public bool ShowVisitorCard;
        public bool ForbidWandering;
        
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        private PersonVisitor person;

        public FsmGameObject actor;


        public override void OnEnter()
        {
            base.OnEnter();

            var iterations = ExercisesIterations.Values;
            var exercises = ExercisesEquipTypes.Values;
            List<VisitorQuestObjectiveData> exerciseQuest = null;
            // With no iteration entries, exerciseQuest stays null and the visitor is created
            // without scripted objectives.
            if(ExercisesIterations != null && iterations.Any())
            {
                exerciseQuest = new List<VisitorQuestObjectiveData>();
                for(int i = 0; i < iterations.Length; i++)
                {
                    // Example: iterations [3, 5] with equip types [2, 7] give two Exercise
                    // objectives. One has goal 3 with the first exercise of estate type 2, the
                    // other goal 5 with the first exercise of estate type 7.
                    exerciseQuest.Add(new VisitorQuestObjectiveData
                    {
                        type = VisitorQuestType.Exercise,
                        iterationsGoal = ((int) (iterations[i])),
                        exercise = DataTables.estateTypes[(int) exercises[i]].exercises[0],
                    });
                }
            }
            person = PersonManager.CreateVisitor(RoomType.Club, Person.EntranceMode.ImmediateEntranceFast, "visitor_spawn_tutorial",
                                                 exerciseQuest);
            person.HaveVisitorCard = ShowVisitorCard;

            // Editing stays off until CompleteTutorialStep sets canEditEquip back to true.
            EquipmentManager.canEditEquip = false;

            // The visitor's goto task is redirected to the tutorial lobby zone; without a goto
            // task no destination is changed.
            var task = person.FindTask<TaskGoto>(true);
            var destination = new ZoneDestination("visitor_lobby_tutorial");
            task?.UpdateDestination(destination);

            // The actor is resolved through the scene's BasePresenter, not through the tutorial
            // Presenter field.
            var actorGo = Object.FindObjectOfType<BasePresenter>().characterInteractionProvider.GetCharacterActorBy(person.id).gameObject;

            actor.Value = actorGo;
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();

            // The step stays active until the visitor reports Idle.
            if(person.state == PersonState.Idle)
            {
                if(ForbidWandering)
                {
                    // This task allows interruption at any time and reports Running on every
                    // update. It never ends by itself, so it occupies the visitor until something
                    // interrupts it.
                    var settings = new TaskDelegate.Settings
                    {
                        isInterruptable = (task) => true,
                        onUpdate = (task, dt) => Task.UpdateResult.Running,
                    };
                    person.AddTask(new TaskDelegate(settings));
                }
                Finish();
            }
        }
    }
}
