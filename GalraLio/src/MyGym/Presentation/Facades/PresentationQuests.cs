/*
 * Unity presenter for LogicQuests. Subscribe builds one nested presenter per quest area: visitor,
 * daily, daily bonus, juice and tutorial. It injects each through the binder, then points four of
 * the logic parts back at their presenters. Awake caches the main camera's controller, which
 * SelectVisitorById later uses to pan to a chosen visitor. The class also answers
 * IQuestsInteractionProvider lookups by passing them to the matching logic part.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Quests")]
    [DisallowMultipleComponent]
    public class PresentationQuests : BasePresenter<PresentationQuests, LogicQuests>,
        IQuestsInteractionProvider
    {
        public GameObject tutorialArrowPrefab;
        public GameObject overheadIconArrowPrefab;

        /// <summary>
        /// Set in Awake from Camera.main. GetComponent gives null when the camera has no
        /// CameraController.
        /// </summary>
        private CameraController camControl;

        [Inject]
        public IInjectionBinder Binder { get; set; }

        public PresentationTutorial tutorial { get; private set; }
        public PresentationQuestsVisitor visitorQuests { get; private set; }
        public PresentationQuestsDaily dailyQuests { get; private set; }
        public PresentationQuestsJuicer juiceQuests { get; private set; }
        public PresentationDailyBonus dailyBonus { get; private set; }

        public override void Subscribe(LogicQuests questsLogic)
        {
            // Stored first because every nested presenter below is built from parts of logic.
            logic = questsLogic;

            visitorQuests = new PresentationQuestsVisitor(logic.visitorQuests, this);
            // Clicks on a visitor quest reach SelectVisitorById, which selects and frames that
            // character.
            visitorQuests.SelectVisitorById += SelectVisitorById;

            dailyQuests = new PresentationQuestsDaily(logic.dailyQuests, this);
            dailyBonus = new PresentationDailyBonus(logic.dailyBonusNew, this);
            
            juiceQuests = new PresentationQuestsJuicer(logic.juiceQuests, this);

            tutorial = new PresentationTutorial(logic.tutorial, this, ref tutorialArrowPrefab, ref overheadIconArrowPrefab);

            // Injection runs after construction, so [Inject] properties of the nested presenters
            // are still empty inside their constructors. One example is the
            // DailyQuestsCountUpdated signal of PresentationQuestsDaily.
            Binder.injector.Inject(tutorial);
            Binder.injector.Inject(dailyQuests);
            Binder.injector.Inject(dailyBonus);
            Binder.injector.Inject(juiceQuests);
            Binder.injector.Inject(visitorQuests);

            // Back-references let each logic part reach its presenter. The tutorial logic gets no
            // presenter here.
            logic.visitorQuests.presenter = visitorQuests;
            logic.dailyQuests.presenter = dailyQuests;
            logic.juiceQuests.presenter = juiceQuests;
            logic.dailyBonusNew.presenter = dailyBonus;
        }

        protected override void Awake()
        {
            base.Awake();
            camControl = Camera.main.GetComponent<CameraController>();
        }

        protected override void OnDestroy()
        {
            // Only the juice and visitor presenters get OnDestroy. The null checks cover a
            // component destroyed before Subscribe ran.
            if (juiceQuests != null)
            {
                juiceQuests.OnDestroy();
            }

            if (visitorQuests != null)
            {
                visitorQuests.OnDestroy();
            }

            base.OnDestroy();
        }

        public IRoomView GetClubView()
        {
            return clubInteractionProvider.GetRoomOfType(RoomType.Club);
        }

        private void SelectVisitorById(int id)
        {
            characterInteractionProvider.SelectCharacter(id);
            var actor = characterInteractionProvider.GetCharacterActorBy(id);
            if (actor != null)
            {
                // Offset from the HUD focus anchor, added to the actor's x and z, so the camera
                // places the actor at that screen point rather than the centre.
                var screenToWorldOffset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                camControl.AutoMoveTo(actor.position.x + screenToWorldOffset.x, actor.position.z + screenToWorldOffset.z);
            }
        }

        VisitorQuestLogic IQuestsInteractionProvider.GetVisitorQuest(int characterId)
        {
            return logic.visitorQuests.GetVisitorQuest(characterId);
        }

        JuiceQuestLogic IQuestsInteractionProvider.GetJuiceQuest(int characterId)
        {
            return logic.juiceQuests.GetQuest(characterId);
        }

        /// <summary>
        /// Reports the tutorial logic's running flag.
        /// </summary>
        bool IQuestsInteractionProvider.isTutorialRunning => logic.tutorial.isRunning;
    }
}
