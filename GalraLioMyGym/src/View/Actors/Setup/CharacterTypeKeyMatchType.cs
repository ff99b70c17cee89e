namespace GalraLio.MyGym.View.Actors.Setup
{
    /// <summary>
    /// Which fields of a CharacterTypeKey must match a person.
    /// </summary>
    public enum CharacterTypeKeyMatchType
    {
        GenderMatch,
        TypeNameMatch,
        FullMatch,
    }
}
