/*
 * Makes two SelectableType instances equal exactly when they share a runtime type and derives the
 * hash from that type. Any instance of a subclass therefore finds the same entry when Selector
 * uses it as a dictionary key.
 */
namespace GalraLio.MyGym.CoreInteraction
{
    public abstract class SelectableType : ISelectableType
    {
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (ReferenceEquals(this, obj))
            {
                return true;
            }
            else if (obj.GetType() != GetType())
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode() * 37;
        }

        public static bool operator ==(SelectableType left, SelectableType right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SelectableType left, SelectableType right)
        {
            return !Equals(left, right);
        }
    }
}
