/*
 * Maps room types to lazily loaded image containers. SetImageFor stores the container for a room
 * type, and GetImageFor returns whatever was last stored for it.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using View.Actions;

namespace GalraLio.MyGym.View.UI.Quests
{
    public class UnlockImageProvider : IUnlockImageProvider
    {
        private readonly Dictionary<RoomType, LazyImageContainer> containers = new Dictionary<RoomType, LazyImageContainer>();
        
        public LazyImageContainer GetImageFor(RoomType roomType)
        {
            // A room type that was never set has no image (null).
            containers.TryGetValue(roomType, out var container);
            return container;
        }

        public void SetImageFor(RoomType roomType, LazyImageContainer imageContainer)
        {
            // Assigning through the indexer replaces an earlier entry instead of throwing on a
            // duplicate key.
            containers[roomType] = imageContainer;
        }
    }
}
