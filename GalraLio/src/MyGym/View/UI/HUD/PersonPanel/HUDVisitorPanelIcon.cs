/*
 * Visitor-panel icon component that adds nothing to the generic character panel icon it extends.
 */
namespace GalraLio.MyGym.View.UI.HUD.PersonPanel {
    using UnityEngine.Assertions;

    [UnityEngine.AddComponentMenu("Kingdom/View/UI/HUD/Visitor Panel/Visitor Panel Icon")]
    [UnityEngine.DisallowMultipleComponent]
    public class HUDVisitorPanelIcon : HUDGenericCharacterPanelIcon {
    }
}
