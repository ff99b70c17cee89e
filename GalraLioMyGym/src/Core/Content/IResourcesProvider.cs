using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Content
{
    /// <summary>
    /// Gives the game's content art by id: equipment and storable icons, floor and wall sprites,
    /// keeping what it loaded until DropCache (called when the main scene is unloaded).
    /// </summary>
    public interface IResourcesProvider
    {
        Sprite GetEquipmentIcon(string locNameId);

        Sprite GetStorableIcon(string id);

        bool FloorExists(int id);

        bool WallExists(int id);

        Task<Sprite> GetFloorSpriteAsync(int id);

        Task<Sprite> GetWallSpriteAsync(int id);

        void DropCache();
    }
}
