/*
 * Window signals: closed and opened carry a WindowTypes value, and an options request pairs a
 * WindowTypes with an IWindowOptions.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    using View.UI;
    using View.UI.Windows.General;

    [Implements]
    public class WindowClosed : Signal<WindowTypes>
    {
    }

    [Implements]
    public class WindowOpened : Signal<WindowTypes>
    {
    }
    
    [Implements]
    public class WindowWithOptionsRequest : Signal<WindowTypes, IWindowOptions>
    {
    }
}
