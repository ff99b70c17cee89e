namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    /// <summary>
    /// Player profile solely for demo purposes.
    /// </summary>
    public class LogicPlayerProfileDemo : LogicPlayerProfileBase
    {
    }
}
