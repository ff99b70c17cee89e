/*
 * Turns social-network profile pictures into sprites and caches them by network id. GetAvatarAsync
 * checks the cache, then requires the network to be known to the social manager. It picks the
 * loader whose Type matches, awaits the texture and wraps it in a centred sprite. RefreshAvatarFor
 * reuses a player's existing avatar, storing it in the cache, or falls back to loading. The
 * Facebook loader turns the FB.API callback into a task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social.Networks;
using UnityEngine;


namespace GalraLio.MyGym.Core.Social
{
	public class AvatarLoader
	{
		[Inject] public ISocialManager SocialManager { get; set; }
		
		/// <summary>
		/// Keyed by id alone, so equal ids from two networks share one entry.
		/// </summary>
		private readonly IDictionary<string, Sprite> avatarsCache = new Dictionary<string, Sprite>();

		private readonly List<SocialNetworkAvatarLoader> loaders = new List<SocialNetworkAvatarLoader>
		{
			new FacebookAvatarLoader(),
			new GameCenterAvatarLoader(),
			new GooglePlayAvatarLoader()
		};

		public async Task<Sprite> GetAvatarAsync(SocialNetworkType socialNetwork, string id)
		{
			if (id == null) 
				return null;
				
			
			// A cache hit returns without checking that the network is still available.
			if (avatarsCache.ContainsKey(id))
			{
				return avatarsCache[id];
			}

			var network = SocialManager.Get(socialNetwork);
			if (network == null)
			{
				return null;
			}
			
			// The first loader with a matching Type wins; a network with none logs an error and
			// yields null.
			var loader = loaders.FirstOrDefault(avatarLoader => avatarLoader.Type == socialNetwork);
			if (loader == null)
			{
				Debug.LogError($"Can not find avatar loader for Social Network {socialNetwork} - probably, " +
				               "you forget to add it to list of loaders");
				return null;
			}

			var sprite = await loader.GetAvatar(id);
			// Null textures are not cached, so a later call tries again.
			if (sprite == null)
				return null;
			
			var rec = new Rect(0, 0, sprite.width, sprite.height);
			// For a 200x200 texture this gives a sprite over the whole image, pivot at its centre,
			// 100 pixels per unit, so 2x2 world units.
			var avatar = Sprite.Create(sprite, rec, new Vector2(0.5f, 0.5f), 100.0f);

			avatarsCache[id] = avatar;
			
			return avatar;
		}

		public async Task<Sprite> RefreshAvatarFor(Player player)
		{
			if (player.Avatar == null)
			{
				return await GetAvatarAsync(player.SocialNetwork, player.NetworkId);
			}
			else
			{
				// Overwrites any cached sprite for this id with the player's own avatar.
				avatarsCache[player.NetworkId] = player.Avatar;
				return player.Avatar;
			}
		}
	}

	public abstract class SocialNetworkAvatarLoader
	{
		public abstract SocialNetworkType Type { get; }
		
		public abstract Task<Texture2D> GetAvatar(string userId);
	}

	public class FacebookAvatarLoader : SocialNetworkAvatarLoader
	{
		public override SocialNetworkType Type => SocialNetworkType.Facebook;
		
		public override Task<Texture2D> GetAvatar(string userId)
		{
			var tcs = new TaskCompletionSource<Texture2D>();
			// Failure resolves the task with null instead of faulting it, so awaiting code gets
			// null.
			FB.API(string.Format("/{0}/picture?type=large", userId), HttpMethod.GET, result =>
			{
				if (result != null && !result.Cancelled && result.Texture != null)
				{
					tcs.SetResult(result.Texture);
				}
				else
				{
					UnityEngine.Debug.LogError(string.Format("Facebook: 'GET /user/picture' request failed: {0}.",
						result != null ? result.Error : string.Empty));
					tcs.SetResult(null);
				}
			});

			return tcs.Task;
		}
	}
}
