/*
 * Returns avatar sprites for social network ids and caches them by id. Both public methods check
 * the cache first. RefreshAvatarFor also reuses a sprite already on the player. Otherwise they ask
 * the network returned by SocialManager for a texture. They then await a TaskCompletionSource that
 * OnAvatarLoaded completes, turning the texture into a sprite and caching it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.SocialAPI.Networks;

using UnityEngine;

namespace GalraLio.MyGym.Core.SocialAPI
{
    public class AvatarLoader
    {
        [Inject] public ISocialManager SocialManager { get; set; }

        /// <summary>
        /// Keyed by id alone, so the network type is not part of the key.
        /// </summary>
        private readonly IDictionary<string, Sprite> avatarsCache
            = new Dictionary<string, Sprite>();

        public async Task<Sprite> GetAvatarAsync(NetworkType network, string id)
        {
            if (avatarsCache.ContainsKey(id))
            {
                var avatarPictureCached = avatarsCache[id];

                Debug.Log("Returning from cache");

                return avatarPictureCached;
            }

            // Bridges the callback to an awaitable task. If the callback never runs, the returned
            // task never completes.
            var tcs = new TaskCompletionSource<Sprite>();
              SocialManager.GetNetwork(network).GetAvatarPicture(id, (net, texture) => OnAvatarLoaded(id, tcs, texture));

            return await tcs.Task;
        }

        /// <summary>
        /// Refresh avatar for player
        /// </summary>
        public async Task<Sprite> RefreshAvatarFor(Player player)
        {
            if (avatarsCache.ContainsKey(player.NetworkId))
            {
                var avatarPictureCached = avatarsCache[player.NetworkId];

                Debug.Log("Returning from cache");

                return avatarPictureCached;
            }

            // A sprite already on the player is cached and returned without a download.
            if (player.Avatar != null)
            {
                avatarsCache[player.NetworkId] = player.Avatar;

                return player.Avatar;
            }

            var tcs = new TaskCompletionSource<Sprite>();
            SocialManager.GetNetwork(player.Network).GetAvatarPicture(player.NetworkId, (network, texture) => { OnAvatarLoaded(player.NetworkId, tcs, texture); });

            return await tcs.Task;
        }

        private void OnAvatarLoaded(string networkId, TaskCompletionSource<Sprite> tcs, Texture2D texture)
        {
            // A null texture returns null and caches nothing, so a later call tries the download
            // again.
            if (texture == null)
            {
                tcs.SetResult(null);

                return;
            }

            var rect = new Rect(0, 0, texture.width, texture.height);
              // Centre pivot, 100 pixels per unit, covering the whole texture.
              var avatarPicture = Sprite.Create(texture, rect, new Vector2(.5f, .5f), 100);

            avatarsCache[networkId] = avatarPicture;

            tcs.SetResult(avatarPicture);
        }
    }
}
