namespace GalraLio.MyGym.Data.Person.Info
{
    /// <summary>A visitor who trains with one of the gym's trainers.</summary>
    public interface IPersonTrainerClientInfo : IPersonVisitorInfo
    {
    }
}
