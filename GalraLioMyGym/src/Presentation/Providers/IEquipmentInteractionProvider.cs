using System.Collections.Generic;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Presentation.Providers
{
    public delegate void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo);

    public delegate void OnEquipmentDeselected(int id);

    public delegate void OnEquipmentDestroyed(int id);

    /// <summary>
    /// What other presenters may ask of the equipment presenter: the equipment actors, the
    /// selection and whether the gym is being edited.
    /// </summary>
    public interface IEquipmentInteractionProvider
    {
        event OnEquipmentSelected onEquipmentSelected;
        event OnEquipmentDeselected onEquipmentDeselected;
        event OnEquipmentDestroyed onEquipmentDestroyed;
        int selectedEquipmentId { get; }
        IDictionary<int, IEquipmentActor> Equipment { get; }
        bool isInEditMode { get; }
        IEquipmentActor GetEquipmentActor(int equipmentId);
        void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected);
        void DeselectEquipmentRequest();
        void DeselectEquipmentIfSelectedRequest(int equipmentId);
    }
}
