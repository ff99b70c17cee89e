namespace GalraLio.MyGym.Data.Room
{
    /// <summary>
    /// The kinds of rooms (buildings) of the gym. Its name is also the room's name in the scene,
    /// the key of room dictionaries and the id of the room's shop, so every room has one name only.
    /// </summary>
    public enum RoomType
    {
        Invalid = -1,
        Club = 0,
        City = 1,
        SportClub = 2,
        JuiceBar = 3,
        JuiceCafe = 4,
        DecorationOutside = 5,
    }
}
