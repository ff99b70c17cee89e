/*
 * Tutorial that guides the player to enlarge the club room from level 5, in three steps: a
 * message, then a camera move and arrow on the expand sign until a window opens or a cancel event
 * is raised, then a wait for the resource purchase window to close. Its steps are built in Start
 * rather than Init, and it blocks both saving and the HUD while running. A handler on the club
 * room's expand request, attached in the first step, detaches itself on first use and adds a back
 * button listener that raises the cancel event and sets the flag read by the last step.
 */
using UnityEngine;
using View.Rooms;
using View.Rooms.Providers;
using View.UI.Base;
using View.UI;
using View.UI.OverheadUI;
using Core;
using Core.Analytics;
using Logic.Core;
using Presentation.Facades;
using Presentation.Providers;
using UnityEngine.Events;

namespace Logic.Quests.Tutorial
{
    public class TutorSquenceExpand : TutorSequenceBase
    {
        /// <summary>
        /// Raised from OnWindowOpened; the second step waits on it.
        /// </summary>
        private readonly UnityEvent roomExpandWindowShow = new UnityEvent();
        /// <summary>
        /// Raised by the back button listener added once an expand request arrived.
        /// </summary>
        private readonly UnityEvent onRoomExpandCancel = new UnityEvent();

        /// <summary>
        /// Set together with the cancel event so the third step's break condition sees the cancel.
        /// </summary>
        private bool roomExpandCanceled = false;

        public override bool NeedBlockGameSave { get { return true; } }
        public override bool NeedBlockHUD { get { return true; } }

        public TutorSquenceExpand(IGameCore gameCore, PresentationTutorial presenter) : base(gameCore, presenter)
        {
        }

        public override bool IsNeeded
        {
            get 
            { 
                // At level 5 with the level-up window hidden this is true; at level 4, or while
                // the level-up window is shown, it is false.
                return this.gameCore.playerProfile.level >= 5 && 
                    !this.presenter.gui.levelUp.isActiveAndEnabled &&
                    !this.IsRunning;
            }
        }

        public override void Init()
        {
            // Steps are only added in Start, so a non-empty list here means the sequence was
            // already started.
            if (this.Steps.Count > 0)
            {
                Debug.LogError("Trying to initialize TutorSequenceVisitorQuest for second time");
                return;
            }
            base.Init();
        }

        public override void Start()
        {
            this.AddStep().DebugName("show message")
                .Do(() => 
                {
                    // Person and equipment selection are turned off here; the second step's
                    // DoAtFinish turns both back on.
                    this.gameCore.personManager.SetCharactersSelectionMode(false);
                })
                .Do(() => 
                {
                    this.gameCore.equipmentManager.SetEquipmentSelectionMode(false);
                })
                .Do(() => 
                {
                    // The provider is looked up on the presenter object; without it no expand
                    // request handler is attached and the back button cancel path is never wired.
                    IClubInteractionProvider clubProvider = this.presenter.gameObject.GetComponent<IClubInteractionProvider>();
                    if (clubProvider == null)
                    {
                        Debug.LogError("Can't find club interaction provider at tutor!");
                    }
                    else
                    {
                        IRoomView roomView = clubProvider.GetRoom(this.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club));
                        roomView.prepareToExpandRequest += SubscribeToPrepareExpandRequest;
                    }
                })
                .ShowTutorialMessage(Data.Loc.Get("gymExpancionShowHeader"), Data.Loc.Get("gymExpancionShowMessage"))
                .DoAtFinish(() => { });

            // The sign is found by object name on each use, so the scene must contain an object
            // named ExpandSign.
            this.AddStep().DebugName("move/lock camera, show arrow, wait for expand")
                .MoveCamera(() => GameObject.Find("ExpandSign").transform)
                .ShowOverheadArrowAt((() => GameObject.Find("ExpandSign").transform.GetComponent<IWorldPositionProvider>()), new Vector3(10f, 90f, 0f), new Vector3(0f, 0f, 0f))
                .Do(() =>
                {
                    // Any window opening counts as the expand window showing; the handler and the
                    // equipment edit lock are both undone in DoAtFinish.
                    this.presenter.gui.windows.OnWindowOpenedEvent += this.OnWindowOpened;
                    this.gameCore.equipmentManager.canEditEquip = false;
                })
                .Until(this.roomExpandWindowShow)
                .Until(this.onRoomExpandCancel)
                .DoAtFinish(() =>
                {
                    this.presenter.gui.windows.OnWindowOpenedEvent -= this.OnWindowOpened;
                    this.gameCore.personManager.SetCharactersSelectionMode(true);
                    this.gameCore.equipmentManager.SetEquipmentSelectionMode(true);
                    PersistentCore.instance.analytics.TutorialStep(TutorialStepId.OpenExpand);
                    gameCore.equipmentManager.canEditEquip = true;
                });

            // Waits for the resource purchase window's hide event, with the cancel flag given as
            // the break condition at step start.
            this.AddStep().DebugName("wait for expand ended")
                          .Until(this.presenter.gui.buyWithResources.OnHideHandler)
                          .DoAtFinish(() =>
                          {
                              PersistentCore.instance.analytics.TutorialStep(TutorialStepId.Expand);
                          })
                          .BreakAtStartIf(() => this.roomExpandCanceled);
            // Base Start runs after the three steps exist, since it aborts when there are none.
            base.Start();
        }

        /// <summary>
        /// Detaches itself so it runs once per subscription, then adds a back button listener;
        /// returns true to the code raising the expand request.
        /// </summary>
        private bool SubscribeToPrepareExpandRequest(string roomname)
        {
            IClubInteractionProvider clubProvider = this.presenter.gameObject.GetComponent<IClubInteractionProvider>();
            if (clubProvider == null)
            {
                Debug.LogError("Can't find club interaction provider at tutor!");
            }
            else
            {
                IRoomView roomView = clubProvider.GetRoom(this.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club));
                roomView.prepareToExpandRequest -= this.SubscribeToPrepareExpandRequest;
            }

            this.presenter.gui.hud.btnBack.onClick.AddListener((() =>
            {
                this.onRoomExpandCancel.Invoke();
                this.roomExpandCanceled = true;
            }));

            return true;
        }

        private void OnWindowOpened(View.UI.WindowTypes type, UIBaseView wnd)
        {
            // The window type and instance are ignored.
            this.roomExpandWindowShow.Invoke();
            return;
        }
    }
}
