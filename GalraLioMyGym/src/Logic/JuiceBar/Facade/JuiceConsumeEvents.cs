using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.JuiceBar.Facade
{
    /// <summary>
    /// A juicer starts drinking the juice of his order at an equipment (LogicJuiceBar).
    /// </summary>
    public delegate void OnJuiceConsumeStarted(int personId, int equipmentId, StorableType juiceType);

    /// <summary>
    /// A juicer has finished drinking at an equipment (LogicJuiceBar).
    /// </summary>
    public delegate void OnJuiceConsumeEnded(int personId, int equipmentId);
}
