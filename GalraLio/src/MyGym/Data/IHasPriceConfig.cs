/*
 * Marks any type that exposes an ItemPriceConfig through a read-only property.
 */
using JetBrains.Annotations;

namespace GalraLio.MyGym.Data
{
	public interface IHasPriceConfig
	{
		ItemPriceConfig PriceConfig { get; }
	}
}
