/*
 * Person info that adds the sportsman type, the current sport exercise id and the current-or-next
 * sportsman type.
 */
namespace GalraLio.MyGym.Data.Person.Info
{
    public interface IPersonSportsmanInfo : IPersonInfo
    {
        SportsmanType sportsmanType { get; }
        int currentSportExerciseId { get; }
        SportsmanType currentOrNextSportsmanType { get; }
    }
}
