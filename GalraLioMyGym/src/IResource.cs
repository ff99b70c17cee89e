using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym
{
    /// <summary>Anything counted: a currency amount, a number of resources.</summary>
    public interface IHasAmount
    {
        int Amount { get; }
    }

    /// <summary>A number of one storable resource.</summary>
    public interface IResource : IHasAmount
    {
        StorableType Type { get; }
    }
}
