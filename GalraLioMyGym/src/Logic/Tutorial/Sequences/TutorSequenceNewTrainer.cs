/*
 * Plays a scripted arrival of a new trainer at the club room. Start chains steps: switch to the
 * club room, run the car cutscene, create the trainer, turn waiting visitors toward it, greet,
 * applaud, walk the trainer in, then offer a rename dialog. The room, trainer and queued-visitor
 * fields are shared between the step lambdas, so each step depends on values set by earlier ones.
 * Room switching is locked during the sequence and unlocked by CommonFinalizer, which also runs on
 * completion before saving is re-enabled.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    using Data;
    using Logic.Persons;
    using Logic.Rooms;
    using Logic.Rooms.Facade;
    using Logic.Rooms.Types;
    using Logic.Scenarios.CutScenes;
    using Logic.Scenarios.Tutorial;
    using Logic.Trainers.Facade;
    using MyGym.Core.Strange.Signals;
    using Rooms;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    using TaskDelegate = Logic.Persons.Tasks.TaskDelegate;
    using Task = Logic.Persons.Tasks.Task;
    using GameEvents = Logic.Persons.Events;
    using RoomType = Data.Room.RoomType;
    using PersonDestination = Data.Room.PersonDestination;
    using PersonState = Data.Person.PersonState;
    using AnimationSocial = Data.Person.AnimationSocial;
    using View.UI;
    using View.UI.Trainers;
    using View.UI.Windows;
    using WindowType = View.UI.WindowType;
    using View.UI.WindowTypes;

    public class TutorSequenceNewTrainer : TutorSequenceBase
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public MyGym.Core.Strange.Signals.ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [Inject]
        public CutScenesDirector CutScenesDirector { get; set; }

        [Inject]
        public LogicTrainers LogicTrainers { get; set; }
        
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }

        /******************************************************************************/
        /*                                                                            */
        /******************************************************************************/
        private Room room;
        /// <summary>
        /// Set by the "gets out of car" step and null if creation fails, which the greeting step
        /// checks before running.
        /// </summary>
        private PersonTrainer trainer;
        /// <summary>
        /// A snapshot taken once, so the applause and release steps act on the same visitors even
        /// if the queue changes.
        /// </summary>
        private Person[] inQueuePersons;

        /******************************************************************************/
        /*                                                                            */
        /******************************************************************************/
        public override string ID { get { return "TutorSequenceNewTrainer"; } }

        /// <summary>
        /// Always false. This sequence is repeatable and blocks the HUD but not game saving.
        /// </summary>
        public override bool IsNeeded { get { return false; } }

        public override bool IsRepeatable { get { return true; } }

        public override bool NeedBlockGameSave { get { return false; } }

        public override bool NeedBlockHUD { get { return true; } }

        /******************************************************************************/
        /*                                                                            */
        /******************************************************************************/
        public override bool Init()
        {
            if (!base.Init())
                return false;

            // Init fails when there is no ClubRoom, and trainer is reset so a repeated run does
            // not reuse the previous trainer.
            room = RoomManager.Get<ClubRoom>();
            if (room == null)
                return false;

            trainer = null;

            return true;
        }

        public override void Start()
        {
            // Requests a transit only if the club is not active, then waits until it is. At finish
            // it disables room activation, and CommonFinalizer turns it back on.
            AddStep().DebugName("Activate Room")
                .BreakAtStartIf(() => room == null, true)
                .Do(() =>
                {
                    Presenter.ShowBlockRect(false);

                    if(RoomManager.ActiveRoom != room)
                        RoomManager.TryTransitTo(RoomType.Club);
                })
                .Until(() => RoomManager.ActiveRoom == room)
                .DoAtFinish(() =>
                {
                    RoomManager.AllowRoomsActivation(false);
                });

            AddStep().DebugName("Trainer's car arrives to gym")
                .Do(() => CutScenesDirector.Run("Car"));

            // Runs after a delay of 7, following the car cutscene started by the previous step.
            AddStep().DebugName("Trainer gets out of car")
                .Delay(7)
                .Do(() =>
                {
                    PersonTrainer[] localTrainers = LogicTrainers.Trainers.ToArray();
                    TrainerName trainerName;
                    // The name is looked up by the current trainer count. For example, with 2
                    // existing trainers it looks up key 2 and falls back to "Trainer 2" if there
                    // is no entry.
                    var nickname = DataTables.instance.trainerNames.TryGetValue(localTrainers.Length, out trainerName)
                        ? trainerName.name
                        : "Trainer " + localTrainers.Length;

                    trainer = PersonManager.CreateTrainer(RoomType.Club, Person.EntranceMode.NoMove, nickname);
                    if (trainer != null)
                    {
                        var trainerDestination = new PersonDestination(trainer);

                        inQueuePersons = SelectInQueuePersons().ToArray();

                        // Each visitor gets a task that never finishes and is interruptible. It
                        // turns them toward the trainer when activated and holds them there until
                        // a later step replaces it.
                        foreach (var person in inQueuePersons)
                            person.SetTask(new TaskDelegate(new TaskDelegate.Settings()
                            {
                                isInterruptable = task => true,
                                onActivated = task => GameEvents.CharacterLookAtEvent.Send(person, trainerDestination),
                                onUpdate = (task, dt) => Task.UpdateResult.Running
                            }));

                        // Holds the trainer in place with a task that never ends until the
                        // greeting step resets its tasks.
                        trainer.AddTask(new TaskDelegate(new TaskDelegate.Settings()
                        {
                            isInterruptable = task => true,
                            onUpdate = (task, dt) => Task.UpdateResult.Running
                        }));
                    }
                });

            AddStep().DebugName("Trainers greeting")
                .BreakAtStartIf(() => trainer == null, true)
                .Delay(1f)
                .Do(() =>
                {
                    // Clearing the holding task first lets the greeting emote play.
                    trainer.ResetTasks();

                    // play trainer's greeting animation
                    GameEvents.PlayEmoteAnimationEvent.Send(trainer, AnimationSocial.TrainerGreeting, 1, false);
                });

            AddStep().DebugName("Crowd applauds")
                .Delay(1)
                .Do(() =>
                {
                    foreach (var person in inQueuePersons)
                    {
                        // A random start offset between 0 and 0.33 keeps the visitors from
                        // clapping in exact unison.
                        float updateDelay = UnityEngine.Random.Range(0f, 0.33f);

                        person.SetTask(new TaskDelegate(new TaskDelegate.Settings()
                        {
                            isInterruptable = task => true,
                            onUpdate = (task, dt) =>
                            {
                                // Counts down per update. For example, a delay of 0.2 with dt 0.1
                                // gives 0.1 and then 0, so the emote fires on the second update.
                                if (updateDelay > 0)
                                    updateDelay -= dt;

                                if (updateDelay <= 0 && updateDelay > Single.MinValue)
                                {
                                    GameEvents.PlayEmoteAnimationEvent.Send(person,
                                        AnimationSocial.CrowdApplauds, -1, false);
                                    
                                    // Single.MinValue works as a "done" marker: it fails the
                                    // greater-than check, so the looping applause emote is sent
                                    // only once.
                                    updateDelay = Single.MinValue;
                                }

                                return Task.UpdateResult.Running;
                            }
                        }));
                    }
                });

            AddStep().DebugName("Trainer gets into gym")
                .Delay(1.75f)
                .Do(() =>
                {
                    // Stops each visitor and drops its applause task, releasing the crowd before
                    // the trainer enters.
                    foreach (var person in inQueuePersons)
                    {
                        GameEvents.StopCharacterEvent.Send(person);
                        person.ResetTasks();
                    }

                    // entrance trainer
                    trainer.EnterRoom(Person.EntranceMode.ImmediateEntranceFast);
                })
                .Until(() => trainer.state == PersonState.Idle);

            AddStep().DebugName("Set name for trainer")
                .Delay(2f)
                .ShowTutorialMessage("Set name for trainer")
                .Do(() => 
                {
                    Presenter.gui.confirmWnd.OnCustom(Loc.Get("idNewTrainer"), Loc.Get("idTrainerRenameRequest"));
                    // Confirming opens the trainer info window for the new trainer, where it can
                    // be renamed.
                    Presenter.gui.confirmWnd.OnConfirm = () => 
                        WindowWithOptionsRequest.Dispatch(new TrainerInfoWindowType(), new TrainerInfoWindowOptions(trainer));
                    // HUD, camera and room activation are restored here, before the sequence
                    // completes.
                    CommonFinalizer();
                });

            base.Start();
        }

        protected override void CompleteSequence()
        {
            // CommonFinalizer runs again here, so an early end also restores HUD, camera and room
            // switching.
            CommonFinalizer();

            base.CompleteSequence();

            // Re-enables saving for the TrainerSequence blocking context after base completion.
            ChangeSaveBehaviour.Dispatch(MyGym.Logic.Serialization.SaveBehaviour.SaveEnabled, MyGym.Logic.Core.Saves.SaveBlockingContext.TrainerSequence);
        }
        
        /******************************************************************************/
        /*                                                                            */
        /******************************************************************************/
        private IEnumerable<Logic.Persons.Person> SelectInQueuePersons()
        {
            // Picks visitors in the club room who are in the InQueue state and have no TaskGoto
            // found, so walking visitors are left alone.
            return from p in PersonManager.persons.Values
                   where p.roomName == room.Name
                   where p.state == PersonState.InQueue
                   where p.FindTask<Logic.Persons.Tasks.TaskGoto>(true) == null
                   select p;
        }

        private void CommonFinalizer()
        {
            // Also unlocks the camera and allows room switching again, undoing the lock set in the
            // first step.
            Presenter.HideRect();
            Presenter.SetHudState(true);
            Presenter.LockCamera(false);
            RoomManager.AllowRoomsActivation(true);
        }
    }
}
