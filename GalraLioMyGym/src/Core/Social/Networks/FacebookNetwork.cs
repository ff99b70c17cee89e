/*
 * Facebook integration built on the Facebook Unity SDK, bridging each SDK callback to a task
 * through a TaskCompletionSource. Login reuses an existing session when its granted permissions
 * cover both requested ones; otherwise it asks for read permissions. User data and friends come
 * from Graph API calls that log in on demand. The first user data fetched is cached until SignOut,
 * and several failure paths log the SDK session out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
    public class FacebookNetwork : SocialNetwork
    {
        /// <summary>
        /// Login counts as complete only when every one of these permissions is granted.
        /// </summary>
        private readonly string[] requestedPermissions =
        {
            "user_friends",
            "public_profile"
        };

        public override SocialNetworkType Type => SocialNetworkType.Facebook;
        public override bool SupportsFriends => true;

        public override bool AutoLogin => false;

        private UserData userData;

        /// <summary>
        /// Returns at once when the SDK is already initialized; otherwise the result is the SDK's
        /// own initialized flag once its init callback runs.
        /// </summary>
        protected override async Task<bool> InitializeInternalAsync()
        {
            if (FB.IsInitialized)
            {
                return true;
            }

            var tcs = new TaskCompletionSource<bool>();
            FB.Init(() => { tcs.SetResult(FB.IsInitialized); });

            return await tcs.Task;
        }

        /// <summary>
        /// A live SDK session that the profile does not record as Facebook-connected is logged out
        /// and reported as needing no relogin. Otherwise the answer is whether the SDK session is
        /// logged in.
        /// </summary>
        public override async Task<bool> NeedRelogin(IPlayerProfileManager profile)
        {
            if (FB.IsLoggedIn && !profile.wasFBConnected)
            {
                FB.LogOut();
                return false;
            }

            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Lists permissions with granted status. Returns an empty list when not logged in or on an
        /// error, and an error also logs out. A cancelled or empty reply falls back to the
        /// permissions of the current access token.
        /// </summary>
        private async Task<List<string>> FetchPermissions()
        {
            if (!FB.IsLoggedIn)
            {
                return new List<string>();
            }

            var tcs = new TaskCompletionSource<List<string>>();
            FB.API("/me/permissions", HttpMethod.GET, res =>
            {
                if (res.Error != null)
                {
                    FB.LogOut();
                    tcs.SetResult(new List<string>());
                }
                else if (!res.Cancelled && res.ResultDictionary != null)
                {
                    var permissions = new List<string>();
                    var resData = res.ResultDictionary;
                    // Each entry of data is a dictionary with permission and status keys, and only
                    // granted ones are kept; a declined user_friends, for example, is left out.
                    var responses = (List<object>) resData["data"];
                    foreach (var item in responses)
                    {
                        var pair = (Dictionary<string, object>) item;
                        if (pair["status"].Equals("granted"))
                        {
                            permissions.Add(pair["permission"].ToString());
                        }
                    }

                    tcs.SetResult(permissions);
                }
                else
                {
                    tcs.SetResult(AccessToken.CurrentAccessToken?.Permissions.ToList() ?? new List<string>());
                }
            });

            return await tcs.Task;
        }

        protected override async Task<bool> TryLoginAsync()
        {
            Debug.LogWarning("Facebook: trying to login");

            // Initializes on demand; a failed initialization throws rather than returning false.
            if (!FB.IsInitialized && !await InitializeAsync())
            {
                throw new Exception("Facebook: Could not login, initializtion failed");
            }

            if (FB.IsLoggedIn)
            {
                var fetchedPermissions = await FetchPermissions();

                // If any requested permission is missing, the code falls through to a fresh
                // permission login below.
                if (requestedPermissions.All(permission => fetchedPermissions.Contains(permission)))
                {
                    Debug.LogWarning("Facebook: all permissions are correct");
                    return true;
                }
            }

            var tcs = new TaskCompletionSource<bool>();
            // The SDK reports a player cancel as no error while IsLoggedIn stays false; both
            // failure cases log out before returning false.
            FB.LogInWithReadPermissions(requestedPermissions,
                res =>
                {
                    if (res.Error != null)
                    {
                        Debug.LogError($"Facebook: Error Response: {res.Error}\n");
                        FB.LogOut();
                        tcs.SetResult(false);
                    }
                    else if (!FB.IsLoggedIn)
                    {
                        Debug.Log("Facebook: Login canceled by Player.");
                        FB.LogOut();
                        tcs.SetResult(false);
                    }
                    else
                    {
                        Debug.Log("Facebook: Logged in.");
                        tcs.SetResult(true);
                    }
                });

            return await tcs.Task;
        }

        /// <inheritdoc cref="SocialNetwork.GetUserDataAsync"/>
        public override async Task<UserData> GetUserDataAsync()
        {
            // The first successful result is kept and returned later without checking the login,
            // until SignOut clears it.
            if (userData != null)
            {
                return userData;
            }

            // Logs in only when no session exists and throws if that login fails. A failed Graph
            // request, by contrast, resolves to null and logs out.
            if (!FB.IsLoggedIn && !await TryLoginAsync())
            {
                throw new Exception("Facebook: Could not fetch user data, login failed");
            }

            var tcs = new TaskCompletionSource<UserData>();
            FB.API("/me?fields=id,name", HttpMethod.GET, result =>
            {
                //Check connection and information
                if (result != null && result.Error == null && !result.Cancelled &&
                    result.ResultDictionary != null)
                {
                    Debug.LogFormat("Facebook: Got information about me.");
                    var dict = result.ResultDictionary;
                    // The name is optional in the reply; without it, the single-argument
                    // constructor leaves name empty.
                    userData = new UserData(dict["id"].ToString());
                    if (dict.ContainsKey("name"))
                    {
                        userData.name = dict["name"].ToString();
                    }

                    tcs.SetResult(userData);
                }
                else
                {
                    Debug.LogError($"Facebook: 'GET /me' request failed: {result?.Error}.");
                    tcs.SetResult(null);
                    FB.LogOut();
                }
            });


            return await tcs.Task;
        }

        public override async Task<UserData[]> GetFriends()
        {
            // Same on-demand login as GetUserDataAsync; a failed or empty friends reply yields an
            // empty array instead of throwing.
            if (!FB.IsLoggedIn && !await TryLoginAsync())
            {
                throw new Exception("Facebook: Could not fetch friends, login error");
            }

            var tcs = new TaskCompletionSource<UserData[]>();
            FB.API("me/friends?fields=id,name", HttpMethod.GET, result => tcs.SetResult(ProcessFriendsResponse(result)));

            return await tcs.Task;
        }

        [Pure]
        private static UserData[] ProcessFriendsResponse(IResult result)
        {
            var defaultResult = new UserData[0];

            if (result == null || result.Cancelled || result.ResultDictionary == null)
            {
                Debug.LogError($"Facebook: 'GET /me/friends' request failed: {result?.Error}.");
                return defaultResult;
            }

            if (!result.ResultDictionary.ContainsKey("data"))
            {
                Debug.LogError(
                    $"Facebook: 'GET /me/friends' response doesn't contained data: Data available: {result.ResultDictionary}.");
                return defaultResult;
            }

            var responses = result.ResultDictionary["data"] as IEnumerable<object>;

            if (responses is null || !responses.Any())
            {
                return defaultResult;
            }

            var list = (List<object>) responses;
            var mapped =
                from item in list.Cast<Dictionary<string, object>>()
                select new UserData(item["id"].ToString(), item["name"].ToString());

            return mapped.ToArray();
        }

        /// <summary>
        /// Clears the cached user data so the next GetUserDataAsync queries the Graph API again.
        /// </summary>
        public override void SignOut()
        {
            FB.LogOut();
            userData = null;
            base.SignOut();
        }
    }
}
