/*
 * Holds a command sequence while an InApp window is the current window and releases once a window
 * of type InApp closes; otherwise it releases at once.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public sealed class WaitForInAppWindowClosedCommand : Command
    {
        /// <summary>
        /// Read through GUIRoot.instance on every access rather than cached.
        /// </summary>
        private WindowManager WindowManager => GUIRoot.instance.windows;

        public override void Execute()
        {
            var window = WindowManager?.CurrentWindow;
            if (window != null && window.Type is InApp)
            {
                Retain();
                WindowManager.OnWindowCloseEvent += WindowManagerOnOnWindowCloseEvent;
            }
            else
            {
                Release();
            }
        }

        private void WindowManagerOnOnWindowCloseEvent(WindowType type)
        {
            // When a window of another type closes, the subscription stays in place.
            if (!(type is InApp)) return;

            WindowManager.OnWindowCloseEvent -= WindowManagerOnOnWindowCloseEvent;
            Release();
        }
    }
}
