/*
 * Lets the presentation layer add trainer characters and hand a selected visitor to one of them.
 * Start caches the person manager and the club room's name, and AddTrainer creates a trainer in
 * that room and then refreshes the bound presenter. Assigning takes two calls:
 * RememberSelectedVisitor captures the currently selected person, and AssignVisitorToTrainer later
 * gives that person to the trainer at an index, clearing the pending visitor only when the trainer
 * accepts it. Trainers are found afresh on each call by filtering every person the manager holds
 * by type.
 */
using UnityEngine;
using BridgeBinder;
using System.Linq;
using Presentation.Facades;
using Logic.FacadesBase;
using Data.Person.Info;
using Logic.Persons;
using Data.Stats;
using Data.Room;

namespace Logic.Achievements.Facade
{
    [AddComponentMenu("Kingdom/Logic/Achievements/Facade/Logic Trainers")]
    [DisallowMultipleComponent]
    [BindBridgeInterface( typeof( PresentationTrainers ) )]
    public class LogicTrainers :
        BaseLogicFacade
        {
            /// <summary>
            /// Null until the bridge calls Subscribe; AddTrainer calls UpdateView on it.
            /// </summary>
            private PresentationTrainers presenter;

            public IPersonTrainerInfo[] trainers
            {
                get { return GetTrainers(); }
            }

            private IPersonManager      personManager;
            private string              defaultRoom;

            /// <summary>
            /// Pending visitor kept between RememberSelectedVisitor and a successful
            /// AssignVisitorToTrainer.
            /// </summary>
            private PersonVisitor       visitorToAssign;

            public bool goingToAssign { get { return visitorToAssign != null; } }

            [BindBridgeSubscribe]
            private void Subscribe( PresentationTrainers presenter )
            {
                this.presenter = presenter;
            }

            private void Start()
            {
                personManager   = gameCore.personManager;
                defaultRoom     = gameCore.roomManager.GetRoomNameOfType( RoomType.Club );
            }

            public void AddTrainer()
            {
                if( DebugHacks.disableTrainers ) return;

                // The name uses the count before creation, so with two trainers already present
                // the new one is named "Trainer 2".
                personManager.CreateTrainer(
                        defaultRoom,
                        Person.EntranceMode.ImmediateEntranceFast,
                        "Trainer " + GetTrainers().Length.ToString(),
                        null);

                presenter.UpdateView();
            }

            public void RememberSelectedVisitor()
            {
                if( DebugHacks.disableTrainers ) return;

                // A negative id means nothing is selected; the cast yields null when the selected
                // person is not a visitor, which also clears any pending visitor.
                if( personManager.selectedCharacterId >= 0 )
                    visitorToAssign =
                        personManager.persons[ personManager.selectedCharacterId ] as PersonVisitor;
                else visitorToAssign = null;

            }

            public void AssignVisitorToTrainer( int trainerIdx )
            {
                if( DebugHacks.disableTrainers ) return;

                if( visitorToAssign == null )
                {
                    UnityEngine.Debug.LogError( "AssignVisitorToTrainer : visitorToAssign == null" );
                    return;
                }

                var trainers = GetTrainers();

                // The index refers to the order GetTrainers returns, which is the order of the
                // manager's person values.
                if( trainerIdx < trainers.Length )
                {
                    var trainer = trainers[ trainerIdx ];
                    
                    // On refusal the visitor stays pending, so another trainer index can be tried.
                    if( trainer.AssignClient( visitorToAssign ) )
                        visitorToAssign = null;
                        else
                        UnityEngine.Debug.LogWarning( "AssignVisitorToTrainer : can't assign visitor " );
                }
                else
                {
                    Debug.LogError( "AssignVisitorToTrainer wring idx " + trainerIdx );
                }

            }

            private PersonTrainer[] GetTrainers()
            {
                return
                        personManager
                        .persons
                        .Values
                        .Where( person => person is PersonTrainer )
                        .Select( person => person as PersonTrainer )
                        .ToArray();
            }
        }
}
