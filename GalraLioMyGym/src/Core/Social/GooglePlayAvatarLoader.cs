/*
 * Fetches a user's avatar in two HTTP GET steps: a profile query for the image field, then a
 * download of that image as a texture. Both request callbacks resolve a single
 * TaskCompletionSource. The returned task completes with null when the profile request gets no
 * response, when the profile reports a default image, or when it has no image url.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using BestHTTP;

namespace GalraLio.MyGym.Core.Social
{
    public class GooglePlayAvatarLoader : SocialNetworkAvatarLoader
    {
        private const string apiKey = "YOUR_GOOGLE_API_KEY";

        public override SocialNetworkType Type => SocialNetworkType.GooglePlay;

        public override Task<Texture2D> GetAvatar(string userId)
        {
            // https://developers.google.com/+/web/fetch
            // https://www.googleapis.com/plus/v1/people/{userId}?fields=image&key={apiKey}
            var url = $"https://www.googleapis.com/plus/v1/people/{userId}?fields=image&key={apiKey}";
            var tcs = new TaskCompletionSource<Texture2D>();

            var requestResponse = new HTTPRequest(new Uri(url), HTTPMethods.Get, (originalRequest, response) =>
            {
                if (response == null)
                {
                    tcs.SetResult(null);
                    return;
                }
                var json = JObject.Parse(response.DataAsText);
                var urlToken = json["image"]?["url"];
                var imageIsDefault = json["image"]?["isDefault"]?.ToString() == "true";
                if (imageIsDefault || urlToken == null)
                {
                    tcs.SetResult(null);
                }
                else
                {
                    // The size query in the image URL is rewritten from 50 to 100, so "...?sz=50"
                    // becomes "...?sz=100"; a URL without that exact text is used unchanged.
                    var pictureRequest = new HTTPRequest(new Uri(urlToken.ToString().Replace("?sz=50", "?sz=100")),
                        HTTPMethods.Get, (o, r) =>
                        {
                            // A missing picture response yields null.
                            tcs.SetResult(r?.DataAsTexture2D);
                        });
                    pictureRequest.Send();
                }
            });
            requestResponse.Send();

            return tcs.Task;
        }
    }
}
