/*
 * An EquipmentActor with no extra members, listed in the component menu, one per GameObject.
 */
namespace GalraLio.MyGym.View.Actors
{
    [UnityEngine.AddComponentMenu("Kingdom/View/Actors/Equipment Workstation Actor")]
    [UnityEngine.DisallowMultipleComponent]
    public class EquipmentWorkstationActor : EquipmentActor { }
}
