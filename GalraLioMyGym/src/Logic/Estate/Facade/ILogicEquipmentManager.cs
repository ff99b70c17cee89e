namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// The equipment facade under the name the game context binds it by; the facade itself is
    /// IEquipmentManager (EquipmentManagerBase).
    /// </summary>
    public interface ILogicEquipmentManager : IEquipmentManager
    {
    }
}
