// Stand-in for the Unity engine's web requests (UnityEngine.Networking). The stand-in makes no
// network connection: a sent request finishes at once as failed, with no content.
namespace UnityEngine.Networking
{
    public class DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal AssetBundle m_AssetBundle;

        /// <summary>The bundle a finished request downloaded; null when the request failed.</summary>
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = www == null ? null : www.downloadHandler as DownloadHandlerAssetBundle;
            return handler == null ? null : handler.m_AssetBundle;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Debug.LogWarning("UnityWebRequest: cannot connect to destination host (no network in the stand-in): " + method + " " + url);
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }
    }
}
