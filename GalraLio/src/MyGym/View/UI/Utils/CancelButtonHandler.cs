/*
 * Handles the cancel signal. If a window is open, the cancel goes to that window. If no window is
 * open in the main game, a quit confirmation is queued. Otherwise the handler dispatches the
 * return to the gym. Start finds the window manager once through the GUIRoot in the scene.
 */
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.context.api;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class CancelButtonHandler : strange.extensions.mediation.impl.View
    {
        [Inject] public CancelButtonPressed CancelButtonPressed { get; set; }
        [Inject] public SwitchBackToMyGym SwitchBackToMyGym { get; set; }

        private WindowManager windowManager;

        protected override void Start()
        {
            base.Start();
            CancelButtonPressed.AddListener(OnCancelButtonPressed);
            // A GUIRoot must exist in the scene at Start, because the result is used without a
            // null check.
            windowManager = UnityEngine.Object.FindObjectOfType<GUIRoot>().windows;
        }

        [UsedImplicitly]
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (CancelButtonPressed != null)
                CancelButtonPressed.RemoveListener(OnCancelButtonPressed);
        }

        void OnCancelButtonPressed()
        {
            var windowView = windowManager.CurrentWindow;
            if (windowView!=null) {
                // A Window handles cancel itself, and any other window view treats cancel as a
                // background click.
                if (windowView is Window window)
                {
                    window.OnCancelPressed();
                }
                else
                {
                    windowView.OnBackgroundClick();
                }
                    
            }
            else if (Core.PersistentCore.gameMode == Logic.Core.GameMode.MainGame)
            {
                    var mConfirm = Core.PersistentCore.instance.modalConfirmWindow as ModalConfirmWindow;
                if (mConfirm.isQueueEmpty && !mConfirm.isShown) // check so no second confirm appears, while its already asking
                {
                    var header = MyGym.Data.Loc.Get("QuitGameHeader");
                    var message = MyGym.Data.Loc.Get("QuitGameMessage");
                    // Yes calls PersistentCore.Quit(false). No runs an empty callback, so the game
                    // keeps running.
                    mConfirm.QueueModalConfirmMessage(header, message, () => { Core.PersistentCore.Quit(false); }, MyGym.Data.Loc.Get("idYes"), () => { }, MyGym.Data.Loc.Get("idNo"));
                } 
            }
            else
            {
                // Reached only when no window is open and the game mode is not MainGame.
                SwitchBackToMyGym.Dispatch();

            }
        }
    }
}
