/*
 * Selects a visitor whose quest has more than one objective and shows a message about multiple
 * exercises while the camera moves to that visitor. The visitor is resolved inside the first
 * step's Do and kept in a captured local, so the camera provider only sees it if it is invoked
 * after that Do. The class is marked obsolete and reports IsNeeded as false.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;
using static GalraLio.MyGym.Data.Loc;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   [Obsolete]
   public class TutorSequenceVisitorMultiObjectives : TutorSequenceBase
   {
      public override string ID => "TutorSequenceVisitorMultiObjectives";
      public override bool NeedBlockGameSave => true;
      public override bool IsNeeded => false;
      // injection --------------------------------------------------------------------------------
      [Inject]
      public IPersonManager    PersonManager { get; set; }
      [Inject]
      public LogicQuests       LogicQuests   { get; set; }

      // public -----------------------------------------------------------------------------------
      public override void Start()
      {
         // The local is shared by the Do and MoveCamera lambdas below; it is null until the Do
         // runs.
         Person visitor = null;
         AddStep()
            .DebugName("look at visitor")
            .ShowTutorialMessage(Get("moreExercisesShowMessageHeader"), Get("moreExercisesShowMessageText"))
            .Do(() =>
            {
               visitor = GetMultiObjectivesVisitor();
               PersonManager.SelectCharacterRequest(visitor.id);
            })
            .ShowOverheadArrowAt(() => Presenter.gui.hud.personPanel.visitor.transform, new UnityEngine.Vector3(-225f, -200f, 0f),
                                 new UnityEngine.Vector3(0f, 0f, 180f))
            .MoveCamera(() => Presenter.GetWorldPositionProvider(visitor), true)
            .DoAtFinish(() =>
            {
            });

         base.Start();
      }

      private Person GetMultiObjectivesVisitor()
      {
         // Takes the first quest in collection order whose ObjectivesCount is above 1: a quest
         // with 2 objectives qualifies and one with 1 does not. When no quest qualifies, the
         // method returns null.
         VisitorQuestLogic questWithMultiObjectives = LogicQuests.visitorQuests.quests.FirstOrDefault(q => q.ObjectivesCount > 1);
         return questWithMultiObjectives != null ? PersonManager.GetPerson(questWithMultiObjectives.VisitorId) : null;
      }
   }
}
