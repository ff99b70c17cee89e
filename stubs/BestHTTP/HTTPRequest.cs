// Stand-in for Best HTTP (namespace BestHTTP): HTTPRequest/HTTPResponse over System.Net.Http, so the
// game's requests really go out. The request runs on the thread pool; its result (state, response,
// callback, and the completion of SendAsync) is delivered on the engine's main thread from the
// Update of a hidden dispatcher object, since game code touches engine objects in it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        CancellationTokenSource abort;
        TaskCompletionSource<HTTPResponse> completion;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        /// <summary>Time allowed for the whole request; zero or less means no limit.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        /// <summary>When false, a request that fails to connect is tried once more.</summary>
        public bool DisableRetry { get; set; }
        public bool DisableCache { get; set; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public void SetHeader(string name, string value) { headers[name] = value; }
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        /// <summary>Starts the request; the callback comes later on the main thread.</summary>
        public HTTPRequest Send()
        {
            Start(CancellationToken.None);
            return this;
        }

        /// <summary>
        /// Sends the request; the task completes on the main thread once State and Response are set.
        /// It does not throw for failed requests (check State); cancelling the token aborts the request.
        /// </summary>
        public Task<HTTPResponse> SendAsync(CancellationToken token = default(CancellationToken))
        {
            Start(token);
            return completion.Task;
        }

        public void Abort()
        {
            var a = abort;
            if (a != null) a.Cancel();
        }

        void Start(CancellationToken token)
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing)
                throw new InvalidOperationException("The request is already running.");
            State = HTTPRequestStates.Queued;
            Exception = null;
            Response = null;
            completion = new TaskCompletionSource<HTTPResponse>();
            abort = CancellationTokenSource.CreateLinkedTokenSource(token);
            MainThreadDispatcher.Ensure();
            var cancel = abort.Token;
            Task.Run(() => Run(cancel));
        }

        async Task Run(CancellationToken cancel)
        {
            State = HTTPRequestStates.Processing;
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception error = null;
            int attempts = DisableRetry ? 1 : 2;
            while (true)
            {
                attempts--;
                using (var timeout = new CancellationTokenSource(Timeout > TimeSpan.Zero ? Timeout : System.Threading.Timeout.InfiniteTimeSpan))
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancel, timeout.Token))
                {
                    try
                    {
                        using (var message = BuildMessage())
                        using (var reply = await HttpClients.For(ConnectTimeout).SendAsync(message, HttpCompletionOption.ResponseContentRead, linked.Token).ConfigureAwait(false))
                        {
                            byte[] data = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            response = new HTTPResponse(this, reply, data);
                            state = HTTPRequestStates.Finished;
                        }
                        break;
                    }
                    catch (OperationCanceledException e) when (cancel.IsCancellationRequested)
                    {
                        error = e; state = HTTPRequestStates.Aborted; break;
                    }
                    catch (OperationCanceledException e) when (timeout.IsCancellationRequested)
                    {
                        error = new TimeoutException("The request did not finish in " + Timeout + ".", e); state = HTTPRequestStates.TimedOut; break;
                    }
                    catch (Exception e)
                    {
                        bool connectTimeout = IsConnectTimeout(e);
                        error = e;
                        state = connectTimeout ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
                        if (attempts > 0 && IsConnectFailure(e)) continue;
                        break;
                    }
                }
            }
            var finalState = state;
            var finalResponse = response;
            var finalError = error;
            MainThreadDispatcher.Post(() => Finish(finalState, finalResponse, finalError));
        }

        void Finish(HTTPRequestStates state, HTTPResponse response, Exception error)
        {
            State = state;
            Response = response;
            Exception = error;
            abort = null;
            try
            {
                if (Callback != null) Callback(this, response);
            }
            finally
            {
                completion.TrySetResult(response);
            }
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (var x = e; x != null; x = x.InnerException)
            {
                if (x is TimeoutException) return true;
                var se = x as SocketException;
                if (se != null && se.SocketErrorCode == SocketError.TimedOut) return true;
            }
            return false;
        }

        static bool IsConnectFailure(Exception e)
        {
            for (var x = e; x != null; x = x.InnerException)
                if (x is SocketException || x is TimeoutException) return true;
            return false;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
            HttpContent content = null;
            if (RawData != null)
            {
                content = new ByteArrayContent(RawData);
            }
            else if (fields.Count > 0)
            {
                content = new FormUrlEncodedContent(fields);
            }
            else if (MethodType == HTTPMethods.Post || MethodType == HTTPMethods.Put || MethodType == HTTPMethods.Patch)
            {
                content = new ByteArrayContent(new byte[0]);
            }
            message.Content = content;

            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue; // computed from the body
                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (content != null)
                    {
                        content.Headers.Remove(h.Key);
                        content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    continue;
                }
                message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            // Here the flag only adds a no-cache request header, since this stub keeps no response
            // cache; in Best HTTP it makes the request bypass the plugin's own local cache.
            if (DisableCache) message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            return message;
        }

        static HttpMethod ToHttpMethod(HTTPMethods m)
        {
            switch (m)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                case HTTPMethods.Merge: return new HttpMethod("MERGE");
                case HTTPMethods.Options: return HttpMethod.Options;
                default: return HttpMethod.Get;
            }
        }

        public override string ToString() { return MethodType.ToString().ToUpperInvariant() + " " + Uri; }
    }

    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        string text;

        internal HTTPResponse(HTTPRequest request, HttpResponseMessage reply, byte[] data)
        {
            StatusCode = (int)reply.StatusCode;
            Message = reply.ReasonPhrase ?? string.Empty;
            VersionMajor = reply.Version.Major;
            VersionMinor = reply.Version.Minor;
            Data = data;
            foreach (var h in reply.Headers.Concat(reply.Content.Headers))
                headers[h.Key.ToLowerInvariant()] = h.Value.ToList();
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public int VersionMajor { get; private set; }
        public int VersionMinor { get; private set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; } }
        public byte[] Data { get; private set; }
        public string DataAsText { get { return text ?? (text = Data == null ? string.Empty : Encoding.UTF8.GetString(Data)); } }
        public Dictionary<string, List<string>> Headers { get { return headers; } }

        /// <summary>The picture in Data as a texture, or null when there is none.</summary>
        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null || Data.Length == 0) return null;
                var texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }

        /// <summary>All values of the header (any case), or an empty list when it is absent.</summary>
        public List<string> GetHeaderValues(string name)
        {
            List<string> values;
            return headers.TryGetValue(name, out values) ? values : new List<string>();
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
        }
    }

    static class HttpClients
    {
        static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();

        public static HttpClient For(TimeSpan connectTimeout)
        {
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(connectTimeout, out client))
                {
                    var handler = new SocketsHttpHandler
                    {
                        ConnectTimeout = connectTimeout > TimeSpan.Zero ? connectTimeout : System.Threading.Timeout.InfiniteTimeSpan,
                        AutomaticDecompression = DecompressionMethods.All,
                        UseCookies = false
                    };
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                    clients[connectTimeout] = client;
                }
                return client;
            }
        }
    }

    /// <summary>Runs queued work on the engine's main thread from a hidden object's Update.</summary>
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static MainThreadDispatcher instance;

        /// <summary>Makes the hidden dispatcher object if there is none (call on the main thread).</summary>
        public static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("BestHTTP Dispatcher");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<MainThreadDispatcher>();
        }

        public static void Post(Action action) { queue.Enqueue(action); }

        void Update()
        {
            Action action;
            while (queue.TryDequeue(out action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
