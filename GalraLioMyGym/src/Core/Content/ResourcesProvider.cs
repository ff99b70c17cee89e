using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Content
{
    /// <summary>
    /// Loads the content art from Resources under Content/&lt;category&gt;/&lt;id&gt; (Equipments,
    /// Storables, Floors, Walls) and keeps each sprite once loaded, until DropCache. A missing asset
    /// gives null and is not cached, so a later call tries again.
    /// </summary>
    public class ResourcesProvider : IResourcesProvider
    {
        private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        public Sprite GetEquipmentIcon(string locNameId) => Load("Equipments", locNameId);

        public Sprite GetStorableIcon(string id) => Load("Storables", id);

        public bool FloorExists(int id) => Load("Floors", id.ToString()) != null;

        public bool WallExists(int id) => Load("Walls", id.ToString()) != null;

        public Task<Sprite> GetFloorSpriteAsync(int id) => Task.FromResult(Load("Floors", id.ToString()));

        public Task<Sprite> GetWallSpriteAsync(int id) => Task.FromResult(Load("Walls", id.ToString()));

        public void DropCache()
        {
            cache.Clear();
        }

        private Sprite Load(string category, string id)
        {
            var path = $"Content/{category}/{id}";
            if (cache.TryGetValue(path, out var sprite))
            {
                return sprite;
            }

            sprite = Resources.Load<Sprite>(path);
            if (sprite != null)
            {
                cache[path] = sprite;
            }
            return sprite;
        }
    }
}
