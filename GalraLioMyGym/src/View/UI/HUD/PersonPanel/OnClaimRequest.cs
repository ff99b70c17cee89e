/*
 * Parameterless callback fired when a claim is requested from the person panel.
 */
namespace GalraLio.MyGym.View.UI.HUD.PersonPanel {
	public delegate void OnClaimRequest();
}
