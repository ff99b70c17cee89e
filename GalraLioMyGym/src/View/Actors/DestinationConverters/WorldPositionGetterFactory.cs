/*
 * Supplies the four world-position handlers the base factory picks from;
 * PersonDestinationWorldPositionGetter handles PersonDestination through its generic argument.
 */
namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public class WorldPositionGetterFactory : BaseHandlerFactoryOf<IWorldPositionGetter>
    {
        protected override ICanHandle<IWorldPositionGetter>[] Handlers { get; } =
        {
            new PersonDestinationWorldPositionGetter(),
            new ZoneDestinationWorldPositionGetter(),
            new CoordinatesWorldPositionGetter(),
            new EquipmentWorldPositionGetter()
        };
    }
}
