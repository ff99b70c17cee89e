namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// Some parameters that we want to control visual unit's position and scale by.
    /// Default mode - unit moves linearly.
    /// Circular mode - unit progress forms an arc.
    /// </summary>
    public enum Offset
    {
        None = 0,
        Circular = 1
    }
}
