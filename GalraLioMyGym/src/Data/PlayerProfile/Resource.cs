/*
 * Value type pairing a storable type with an amount; both properties are assigned only by the
 * constructor.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	public struct Resource : IResource, IHasAmount
	{
		public StorableType Type { get; private set; }
		public int Amount { get; private set; }
		public Resource(StorableType type, int amount)
		{
			Type = type;
			Amount = amount;
		}
	}
}
