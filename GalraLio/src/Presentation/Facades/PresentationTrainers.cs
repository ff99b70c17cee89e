/*
 * Connects the trainer logic to the trainers window and the HUD trainer panel. Subscribe stores
 * the logic, Awake takes the window and makes UpdateView its on-show refresh, and Start routes the
 * HQ staff button, the visitor panel's assign button and the trainer panel button to opening that
 * window. UpdateView writes one list row per trainer plus a final hire row; in assign mode the
 * rows also get an assign action that assigns and then schedules another refresh. Selecting a
 * trainer person fills the HUD trainer panel, and the selection handler is removed again in
 * OnDestroy.
 */
using BridgeBinder;
using Core.Extensions;
using Data.Person.Info;
using Logic.Achievements.Facade;
using Logic.Persons;
using Logic.Persons.Events;
using Logic.Trainers;
using Presentation.Base;
using System.Collections.Generic;
using UnityEngine;
using View.UI;
using View.UI.HUD.VisitorPanel;


namespace Presentation.Facades
{
    [BindBridgeInterface(typeof(LogicTrainers))]
    public class PresentationTrainers : BasePresentationFacade<LogicTrainers>
    {
        /// <summary>
        /// Set in Awake and used by every later method, so Awake must run before Start or
        /// UpdateView.
        /// </summary>
        TrainersView view;

        public PresentationTrainers()
        {
        }

        [BindBridgeSubscribe]
        void Subscribe(LogicTrainers logic)
        {
            // Until this runs, logic is unset, and Start's handlers and UpdateView all dereference
            // it.
            this.logic = logic;
        }
        #region Awake Destroy.

        void Awake()
        {
            view = gui.trainers;
            // The list is rebuilt each time the window is shown, so it reflects the logic's state
            // at that moment.
            view.OnUpdateContentOnShow_Callback = UpdateView;
        }

        void OnDestroy()
        {
            // The event is reached through its type, so without this the handler would outlive
            // this object.
            SetSelectionEvent.Event -= OnSetSelectionEvent;
        }

        void Start()
        {
            gui.hq.onStaffClick = view.Show;
            gui.hud.personPanel.visitor.OnAssignTrainer = () =>
            {
                // The visitor is remembered before the window opens because the assign action
                // built in UpdateView passes only a trainer index to AssignVisitorToTrainer.
                logic.RememberSelectedVisitor();
                view.Show();
            };
            gui.hud.personPanel.trainer.OnOpenTrainersView = view.Show;


            SetSelectionEvent.Event += OnSetSelectionEvent;
        }

        #endregion

        public void UpdateView()
        {
            IPersonTrainerInfo[] trainers = logic.trainers;
            // One extra row for hiring: 3 trainers give 4 rows, with rows 0 to 2 for trainers and
            // row 3 for hiring.
            view.list.UpdateItemsCount(trainers.Length + 1);
            List<TrainersViewItem> items = view.list.items;

            for (int i = 0; i < trainers.Length; i++)
            {
                IPersonTrainerInfo trainer = trainers[i];
                TrainersViewItem viewItem = items[i];

                // The assign delegate reads idx when clicked, not when it is created.
                viewItem.idx = i;
                viewItem.mode = TrainersViewItem.ViewMode.Info;
                viewItem.level = $"Level {trainer.level}";
                viewItem.nameOfPerson = trainer.name;
                viewItem.expProgress = trainer.expProgress;
                viewItem.expTxt = trainer.expTxt;

                if (logic.goingToAssign)
                {
                    // Assigning is offered only in assign mode, and then only on trainers whose
                    // info allows it.
                    viewItem.canAssign = trainer.canAssign;
                    viewItem.actionAssign = delegate
                    {
                        logic.AssignVisitorToTrainer(viewItem.idx);
                        // The refresh is handed to DelayedInvoke rather than called straight after
                        // assigning.
                        logic.DelayedInvoke(UpdateView);
                    };
                }
                else viewItem.canAssign = false;

                // Each client slot needs a matching element in the row's clients view, indexed the
                // same way.
                for (int j = 0; j < trainer.clients.Length; j++)
                {
                    TrainerClientInfoView viewElement = viewItem.clients[j];
                    TrainingClientLogic idx = trainer.clients[j];

                    viewElement.state = idx.state;
                    viewElement.lvlUnlock = idx.lvlUnlock;
                    // Iteration counts are copied only for clients whose training is in progress.
                    if (idx.state == TrainerClientType.InProgress)
                    {
                        viewElement.iterationsDone = idx.iterationsDone;
                        viewElement.iterationsGoal = idx.iterationsGoal;
                    }
                }
            }

            // The last row always exists because the count is trainers plus one, even with no
            // trainers.
            TrainersViewItem hireItem = items[items.Count - 1];
            hireItem.actionHire = logic.AddTrainer;
            hireItem.mode = TrainersViewItem.ViewMode.Hire;
        }

        void OnSetSelectionEvent(Person person, bool selected)
        {
            // Deselection leaves the panel as it is.
            if (selected) UpdateTrainerInfo(person);

        }

        void UpdateTrainerInfo(Person person)
        {
            // Selecting a person who is not a trainer changes nothing.
            PersonTrainer trainerPerson = person as PersonTrainer;
            if (trainerPerson == null)
                return;

            HUDTrainerPanel trainer = gui.hud.personPanel.trainer;

            gui.hud.personPanel.ShowTrainer();
            trainer.personName = person.name;
            // The portrait is looked up by the person's id.
            trainer.portrait = characterInteractionProvider.GetPortraitForCharacter(person.id);
            trainer.level = $"Level {trainerPerson.level}";
            trainer.expProgress = trainerPerson.expProgress;
            trainer.expTxt = trainerPerson.expTxt;

            for (int i = 0; i < trainerPerson.clients.Length; i++)
            {
                TrainerClientInfoView element = trainer.clients[i];
                TrainingClientLogic client = trainerPerson.clients[i];

                element.state = client.state;
                element.lvlUnlock = client.lvlUnlock;
                if (client.state == TrainerClientType.InProgress)
                {
                    element.iterationsDone = client.iterationsDone;
                    element.iterationsGoal = client.iterationsGoal;
                }
            }
        }
    }
}
