namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// Describes in which direction Unit progress will change.
    /// </summary>
    public enum BaseDirection
    {
        Vertical = 0,
        Horizontal = 1
    }
}
