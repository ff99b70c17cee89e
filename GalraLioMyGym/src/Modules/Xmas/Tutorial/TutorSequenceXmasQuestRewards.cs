/*
 * Guides the player from a selected visitor whose open quest pays Xmas currency to Santa, then
 * lets them tap Santa. Init finds the SantaView and subscribes to the selection, death and
 * type-change events only if Santa exists; OnDestroy unsubscribes under the same check. While the
 * sequence is idle, selecting a matching visitor stores it and asks Logic to start needed
 * sequences. Start builds three steps in order: a message pointing at the visitor's quest reward,
 * a camera move to Santa, and a message that waits for a tap on Santa's icon. If the stored
 * visitor dies or stops being a visitor mid-run, the current step is skipped.
 */
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Santa;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasQuestRewards : TutorSequenceBase
    {
        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject]
        public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        /// <summary>
        /// Each event ends one step through Until: the first fires from the camera move callback,
        /// the second from the Santa icon tap.
        /// </summary>
        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent santaClicked = new UnityEvent();

        /// <summary>
        /// overheadUIButton and originalOnClick hold Santa's icon button and its replaced click
        /// event from the second step until the tap.
        /// </summary>
        private Button overheadUIButton;
        private Button.ButtonClickedEvent originalOnClick;

        private SantaView santaView;
        /// <summary>
        /// This is set when a matching visitor is selected and cleared on deselect, or on death or
        /// type change while idle.
        /// </summary>
        private PersonVisitor visitorWithReward;

        public override string ID => "TutorSequenceXmasQuestRewards_2018";
        public override bool IsNeeded => false;
        public override bool NeedBlockGameSave => true;
        public override bool NeedBlockHUD => true;

        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            // Without a SantaView, Init fails and subscribes nothing; OnDestroy tests the same
            // field, so subscribing and unsubscribing stay paired.
            santaView = Object.FindObjectOfType<SantaView>();

            if (santaView != null)
            {
                StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
                StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnCharacterDeathEvent;
                StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event += OnCharacterTypeChangedEvent;
                return true;
            }

            return false;
        }

        public override void OnDestroy()
        {
            if (santaView != null)
            {
                StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
                StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnCharacterDeathEvent;
                StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event -= OnCharacterTypeChangedEvent;
            }
        }

        public override void Start()
        {
            AddStep().DebugName("Message 1")
                .ShowTutorialMessage(Loc.Get("SantaPopupEarnItems1"), false,
                    XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowRect(() => (RectTransform)Presenter.gui.hud.personPanel.visitor.transform)
                .ShowOverheadArrowAt(() => (RectTransform)Presenter.gui.hud.personPanel.visitor.questRewardView.transform,
                    Vector3.zero, new Vector3(0, 0, 180));

            // MoveCamera's completion callback invokes cameraMovementComplete, which ends this
            // step; the visitor is deselected and Santa's button is fetched only once the move is
            // done.
            AddStep().DebugName("Camera Movement")
                .ShowBlockRect(false)
                .MoveCamera(santaView.transform.position, true, result => cameraMovementComplete.Invoke())
                .Until(cameraMovementComplete)
                .DoAtFinish(() =>
                {
                    PersonManager.DeselectCharacterIfSelectedRequest(visitorWithReward.id);
                    // The button is captured here so the next step can highlight it and rewire its
                    // clicks.
                    overheadUIButton = santaView.iconHolder.icon.gameObject.GetComponent<Button>();
                });

            AddStep().DebugName("Message 2")
                .ShowTutorialMessage(Loc.Get("SantaPopupEarnItems2"), false,
                    XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowOverheadArrowAt(() => santaView.iconHolder.icon.worldPositionProvider, new Vector3(0,-10), new Vector3(0, 0, 180))
                .ShowRect(() => (RectTransform)overheadUIButton.transform, false)
                .Do(() =>
                {
                    // Existing listeners are set aside until the tap, so a tap during this step
                    // runs only OnClickSantaIcon, which opens Santa itself.
                    originalOnClick = overheadUIButton.onClick;
                    // A new event object replaces the old one rather than being cleared, so
                    // originalOnClick keeps the old listeners intact for restoring.
                    overheadUIButton.onClick = new Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickSantaIcon);
                })
                .Until(santaClicked);

            // base.Start runs after all three steps have been added.
            base.Start();
        }

        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            // This reacts only while idle and only to objects of exactly PersonVisitor type,
            // because GetType is compared. Selecting a visitor with an Xmas reward stores it;
            // deselecting any visitor clears the stored one.
            if (!IsRunning && person.GetType() == typeof(PersonVisitor))
            {
                var visitor = person as PersonVisitor;
                if (visitor != null && selected)
                {
                    if (IsVisitorWithXmasQuestRewards(visitor))
                    {
                        visitorWithReward = visitor;
                        Logic.StartNeededSequences();
                    }
                }
                else
                {
                    visitorWithReward = null;
                }
            }
        }
        
        /// <summary>
        /// While idle the stored visitor is simply forgotten; while running, RunNextStep(true)
        /// moves past the current step instead.
        /// </summary>
        private void OnCharacterDeathEvent(int personId)
        {
            if (visitorWithReward != null && visitorWithReward.id == personId)
            {
                if(!IsRunning)
                    visitorWithReward = null;
                else
                    RunNextStep(true);
            }
        }

        private void OnCharacterTypeChangedEvent(Person person)
        {
            // A person who is no longer a PersonVisitor is handled like a death: the reference is
            // cleared when idle and the step is skipped when running.
            if (visitorWithReward != null && visitorWithReward.id == person.id && !(person is PersonVisitor))
            {
                if (!IsRunning)
                    visitorWithReward = null;
                else
                    RunNextStep(true);
            }
        }

        private bool IsVisitorWithXmasQuestRewards(PersonVisitor visitor)
        {
            // This returns true only for an uncompleted quest with at least one currency reward of
            // the three Xmas18 types. OfType drops every non-currency reward item.
            var logic = visitor.visitorQuest;

            if (logic != null && !logic.Completed)
            {
                // Check if there is an Xmas currency reward
                var reward = logic.Reward;
                var xmasReward = reward.RewardItems.OfType<CurrencyQuestRewardItem>().Any(ri => 
                            ri.BaseReward.Type == CurrencyType.Xmas18Candies ||
                            ri.BaseReward.Type == CurrencyType.Xmas18Snowflakes ||
                            ri.BaseReward.Type == CurrencyType.Xmas18Toys);

                if(xmasReward)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// santaClicked fires first to end the step, then the button's original listeners are
        /// restored. Santa's tap is then run through DelayedInvoke instead of directly inside this
        /// click handler.
        /// </summary>
        private void OnClickSantaIcon()
        {
            santaClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickSantaIcon);
            overheadUIButton.onClick = originalOnClick;
            originalOnClick = null;
            overheadUIButton = null;

            Coroutiner.DelayedInvoke(() =>
            {
                santaView.OnTap();
            }, 0f);
        }
    }
}
