/*
 * The kinds of gym customization, along with an Error member.
 */
namespace GalraLio.MyGym.View.UI.Windows.Customize {
    public enum GymCustomizationType {
        FloorPainting,
        WallPainting,
        WallBuilding,
        Error,
    }
}
