/*
 * A signal carrying a LoadingStep, dispatched here with DownloadingFriend and Loading.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class PerformingLoadingStep : Signal<LoadingStep>
    {
    }
}
