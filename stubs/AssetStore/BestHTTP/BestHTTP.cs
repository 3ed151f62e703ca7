// Stand-in for the BestHTTP asset-store library (headless: real HTTP with HttpClient on a background task, file:// read from disk; progress and finish callbacks are delivered on the main thread by a hidden "HTTPUpdateDelegator" object's Update, as BestHTTP does).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only GET is defined in this stub, while BestHTTP's HTTPMethods also has Post, Put, Delete
    /// and other verbs.
    /// </summary>
    public enum HTTPMethods { Get }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public static class HTTPManager
    {
        static HttpClient client;
        static HTTPUpdateDelegator delegator;
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();

        public static byte MaxConnectionPerServer { get; set; } = 4;
        /// <summary>
        /// Nothing reads this in this stub, while in BestHTTP it sets whether new requests use its
        /// own TLS handler by default.
        /// </summary>
        public static bool UseAlternateSSLDefaultValue { get; set; }

        internal static void Send(HTTPRequest request)
        {
            if (delegator == null) // first Send, or the loop was reset since
            {
                var go = new GameObject("HTTPUpdateDelegator") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
            if (client == null) client = new HttpClient(new SocketsHttpHandler { MaxConnectionsPerServer = MaxConnectionPerServer }) { Timeout = Timeout.InfiniteTimeSpan };
            request.owner = delegator;
            Task.Run(() => request.Run(client));
        }

        // A request sent before the host reset the engine calls back no more: the objects it would call are gone.
        internal static void Post(HTTPRequest request, Action callback) { mainThread.Enqueue(() => { if (ReferenceEquals(request.owner, delegator)) callback(); }); }

        // One callback at a time: if one throws, the engine reports it and the rest wait for the next frame.
        internal static void OnUpdate() { while (mainThread.TryDequeue(out Action callback)) callback(); }
    }

    class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update() { HTTPManager.OnUpdate(); }
    }

    public class HTTPRequest
    {
        internal object owner;
        readonly OnRequestFinishedDelegate callback;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool aborted;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        /// <summary>
        /// In this stub the method type is ignored and every request goes out as GET (see Run),
        /// unlike BestHTTP, which sends the method it is given.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) { Uri = uri; this.callback = callback; }

        public Uri Uri { get; }
        public object Tag { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4 * 1024;
        public HTTPRequestStates State { get; private set; }
        public OnDownloadProgressDelegate OnProgress;

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            HTTPManager.Send(this);
            return this;
        }

        // The finish callback still comes, with no response, as BestHTTP does.
        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            aborted = true;
            State = HTTPRequestStates.Aborted;
            cancel.Cancel();
        }

        internal async Task Run(HttpClient client)
        {
            HTTPManager.Post(this, () => { if (!aborted) State = HTTPRequestStates.Processing; });
            HTTPResponse response = null;
            cancel.CancelAfter(Timeout);
            try
            {
                Stream body;
                long length;
                if (Uri.IsFile)
                {
                    body = File.OpenRead(Uri.LocalPath);
                    length = body.Length;
                    response = new HTTPResponse(200, "OK");
                }
                else
                {
                    var message = await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, Uri), HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                    response = new HTTPResponse((int)message.StatusCode, message.ReasonPhrase);
                    length = message.Content.Headers.ContentLength ?? -1;
                    body = await message.Content.ReadAsStreamAsync(cancel.Token);
                }
                var data = new MemoryStream();
                var buffer = new byte[64 * 1024];
                int read, downloaded = 0;
                using (body)
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        downloaded += read;
                        int done = downloaded, total = length < 0 ? downloaded : (int)length;
                        HTTPManager.Post(this, () => { if (!aborted) OnProgress?.Invoke(this, done, total); });
                        while (UseStreaming && data.Length >= StreamFragmentSize)
                        {
                            var fragment = Cut(data, StreamFragmentSize);
                            Queue(response, new List<byte[]> { fragment }, false, HTTPRequestStates.Processing);
                        }
                    }
                if (UseStreaming) Queue(response, data.Length > 0 ? new List<byte[]> { data.ToArray() } : null, true, HTTPRequestStates.Finished);
                else { response.data = data.ToArray(); Queue(response, null, true, HTTPRequestStates.Finished); }
            }
            catch (OperationCanceledException) { Queue(null, null, true, aborted ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut); }
            catch (Exception e)
            {
                Debug.LogWarning("BestHTTP: request to " + Uri + " failed: " + e.Message);
                Queue(null, null, true, HTTPRequestStates.Error);
            }
        }

        static byte[] Cut(MemoryStream data, int size)
        {
            byte[] all = data.ToArray(), head = new byte[size];
            Array.Copy(all, head, size);
            data.SetLength(0);
            data.Write(all, size, all.Length - size);
            return head;
        }

        // Each callback sees the fragments and the end flag that it was queued with.
        void Queue(HTTPResponse response, List<byte[]> fragments, bool last, HTTPRequestStates end)
        {
            HTTPManager.Post(this, () =>
            {
                if (aborted) { if (last) callback?.Invoke(this, null); return; }
                if (response != null) { response.fragments = fragments; response.IsStreamingFinished = last; }
                if (last) State = end;
                callback?.Invoke(this, response);
            });
        }
    }

    public class HTTPResponse
    {
        internal byte[] data;
        internal List<byte[]> fragments;

        internal HTTPResponse(int statusCode, string message) { StatusCode = statusCode; Message = message; }

        public int StatusCode { get; }
        public string Message { get; }
        public string DataAsText => data == null ? null : Encoding.UTF8.GetString(data);
        public bool IsStreamingFinished { get; internal set; }

        public bool HasStreamedFragments() { return fragments != null && fragments.Count > 0; }

        public List<byte[]> GetStreamedFragments()
        {
            var taken = fragments;
            fragments = null;
            return taken;
        }
    }
}
