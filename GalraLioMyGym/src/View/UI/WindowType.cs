namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Kind of a window. Each kind is a subclass in GalraLio.MyGym.View.UI.WindowTypes; a kind
    /// carries no data, so two instances of the same class are equal and callers may compare
    /// fresh instances (Equals, dictionary keys) or test the kind with "is".
    /// </summary>
    public abstract class WindowType
    {
        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType();
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }

        public override string ToString()
        {
            return GetType().FullName;
        }
    }
}
