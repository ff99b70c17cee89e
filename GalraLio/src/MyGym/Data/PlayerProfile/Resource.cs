/*
 * Immutable pair of a resource type and an amount, both set only by the constructor.
 */
namespace GalraLio.MyGym.Data.PlayerProfile
{
    public struct Resource
    {
        public Resource(ResourceType type, int amount)
        {
            Type = type;
            Amount = amount;
        }

        public ResourceType Type { get; private set; }
        public int Amount { get; private set; }
    }
}
