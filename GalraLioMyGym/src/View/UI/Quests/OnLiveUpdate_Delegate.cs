/*
 * Parameterless callback for live updates.
 */
namespace GalraLio.MyGym.View.UI.Quests {
    public delegate void OnLiveUpdate_Delegate ();
}
