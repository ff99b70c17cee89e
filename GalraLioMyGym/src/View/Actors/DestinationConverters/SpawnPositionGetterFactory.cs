/*
 * Supplies the two spawn-position handlers, in this order, that the base factory picks from.
 */
namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public class SpawnPositionGetterFactory : BaseHandlerFactoryOf<ISpawnPositionGetter>
    {
        protected override ICanHandle<ISpawnPositionGetter>[] Handlers { get; } =
        {
            new ZoneSpawnPositionGetter(),
            new CoordinatesSpawnPositionGetter()
        };
    }
}
