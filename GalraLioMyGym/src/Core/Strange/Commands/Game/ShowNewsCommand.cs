/*
 * Moves the camera to the mailbox object when there is unread news, then opens the news window and
 * keeps the command retained until a window closes. NewsUpdated is dispatched on every run, before
 * the checks that skip the rest outside main mode or while any tutorial runs. Every path after
 * Retain ends in Release: no unread news, no entry marked ShowOnStartup, or a WindowClosed signal.
 */
using strange.extensions.command.impl;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.News;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    //Показать новости одним окном если есть непрочитанные
    public class ShowNewsCommand : Command
    {
        [Inject]
        public INewsProvider NewsProvider { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public ISplash Splash { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        [Inject]
        public WindowClosed WindowClosedSignal { get; set; }
        
        [Inject]
        public NewsUpdated NewsUpdated { get; set; }
        
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public async override void Execute()
        {
            NewsUpdated.Dispatch();
            
            // This return happens before Retain, so no Release is owed.
            if (!Game.IsInMainMode || LogicTutorial.IsAnyTutorialRunning)
            {
                return;
            }                   
            
            Retain();

            if (NewsProvider.HasUnreadMessages)
            {
                var mailbox = Object.FindObjectOfType<MailboxCityObject>();
                var camera = CameraController.instance;

                // Camera move to the mailbox at zoom 0.75 that cannot be interrupted; its
                // OnComplete continues the flow in OnMailboxShown.
                camera.Animate(new CameraMovement()
                {
                    Position = mailbox.transform.position,
                    Interruptable = false,
                    Zoom = 0.75f,
                    OnComplete = OnMailboxShown
                }, false);

                camera.CenterCameraOn(mailbox.transform.position, null, false, false);
            }
            else
            {
                Release();
            }
        }

        private void OnMailboxShown(bool b)
        {
            var entries = NewsProvider.GetNews();
            // All is also true for an empty list, so having no news at all releases here too.
            if (entries.All(entry => !entry.ShowOnStartup))
            {
                Release();
                return;
            }
            
            WindowClosedSignal.AddListener(OnWindowClosed);
            // The window gets every entry, not only those marked ShowOnStartup.
            WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.NewsWindowType(), new NewsWindowOptions()
            {
                allNews = entries
            });
        }

        private void OnWindowClosed(WindowType type)
        {
            // Reacts to any window type closing, not only the news window.
            WindowClosedSignal.RemoveListener(OnWindowClosed);
            Release();
        }
    }
}
