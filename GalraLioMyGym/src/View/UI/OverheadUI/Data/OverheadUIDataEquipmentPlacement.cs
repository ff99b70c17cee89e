using GalraLio.MyGym.View.UI.OverheadUI.Components;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
    /// <summary>
    /// Which buttons the placement panel of an equipment item offers: a new purchase can only be
    /// confirmed or cancelled, an existing item may also be sold or stored when allowed.
    /// </summary>
    public class OverheadUIDataEquipmentPlacement
    {
        public enum Mode
        {
            New,
            Existing_StoreOrBreak,
            Existing_NoStoreOrBreak,
        }

        public readonly Mode mode;
        public readonly bool canRotate;
        public readonly bool canCancel;

        public OverheadUIDataEquipmentPlacement(Mode mode, bool canRotate, bool canCancel)
        {
            this.mode = mode;
            this.canRotate = canRotate;
            this.canCancel = canCancel;
        }

        public void ApplyData(EquipmentPlacementIcon icon)
        {
            icon.sellVisible = mode == Mode.Existing_StoreOrBreak;
            icon.rotateVisible = canRotate;
            icon.cancelVisible = canCancel;
        }
    }
}
