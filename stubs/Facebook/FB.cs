// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in stand-in that signs in one
// made-up local user (no real account, no network; env MYGYM_FACEBOOK_USER gives a device another
// id) and answers the Graph API paths the game asks (/me, /me/permissions, /me/friends,
// /{id}/picture) from that user; app events are logged to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }

    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class FbResult : IGraphResult, ILoginResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IList<object> ResultList { get; set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        /// <summary>The device's user: the id env MYGYM_FACEBOOK_USER names (another device's), else the made-up one.</summary>
        static readonly string LocalUserId = Environment.GetEnvironmentVariable("MYGYM_FACEBOOK_USER") is string id && id.Length > 0 ? id : "fb-local-player-0001";
        const string LocalUserName = "Local Player";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] initialized");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Log("activate app"); }

        /// <summary>Signs in the made-up local user with the permissions asked for.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // No login dialog is shown, so the result is never Cancelled and has no Error, and the
            // callback runs before this returns; the real SDK answers after the user acts in its
            // dialog and can report a cancel or a failure.
            var granted = (permissions ?? new string[0]).Union(AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : new string[0]).Distinct().ToList();
            AccessToken.CurrentAccessToken = new AccessToken("local-token-" + Guid.NewGuid().ToString("N"), LocalUserId, DateTime.UtcNow.AddDays(60), granted);
            Log("signed in " + LocalUserName + " (" + LocalUserId + ")");
            if (callback != null)
                callback(new FbResult
                {
                    AccessToken = AccessToken.CurrentAccessToken,
                    ResultDictionary = new Dictionary<string, object> { { "user_id", LocalUserId }, { "granted_permissions", string.Join(",", granted) } },
                    RawResult = "{}"
                });
        }

        public static void LogOut()
        {
            if (AccessToken.CurrentAccessToken != null) Log("signed out");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Answers the Graph API paths from the local user; other paths give an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new FbResult();
            // The answer comes within this call with no network: the query string and formData are
            // dropped and only GET is served, unlike the real FB.API, which sends the request to
            // the Graph API and calls back later.
            string path = query ?? "";
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            path = "/" + path.Trim('/');

            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (method != HttpMethod.GET)
            {
                result.Error = "Unsupported request: " + method + " " + path;
            }
            else if (path == "/me")
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } };
            }
            else if (path == "/me/permissions")
            {
                var data = AccessToken.CurrentAccessToken.Permissions
                    .Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList();
                result.ResultDictionary = new Dictionary<string, object> { { "data", data } };
            }
            else if (path == "/me/friends")
            {
                // the made-up user has no friends
                result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } };
            }
            else if (path.EndsWith("/picture", StringComparison.Ordinal))
            {
                // A Texture is never set, where the real SDK loads the profile image into the
                // result's Texture.
                result.Error = "No picture for " + path + ": the local user has none.";
            }
            else
            {
                result.Error = "Unknown path components: " + path;
            }
            result.RawResult = result.Error ?? "{}";
            if (callback != null) callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Log("app event " + logEvent + (valueToSum.HasValue ? " value " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Log("purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Format(parameters));
        }

        static string Format(Dictionary<string, object> parameters)
        {
            return parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }

        static void Log(string message) { Console.WriteLine("[Facebook] " + message); }
    }
}
