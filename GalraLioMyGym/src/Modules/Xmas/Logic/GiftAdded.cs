using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    /// <summary>
    /// Tells views that the list of gifts waiting to be placed has changed.
    /// </summary>
    public class GiftAdded : Signal {}
}
