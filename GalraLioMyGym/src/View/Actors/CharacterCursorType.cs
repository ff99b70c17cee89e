namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Kind of selection cursor shown under a selected character; its value indexes the cursor
    /// prefabs of the character presenter.
    /// </summary>
    public enum CharacterCursorType
    {
        None = 0,
    }
}
