// Stand-in for Unity's WWW and WWWForm (real HTTP with HttpClient on a background task; file:// URLs read from disk at once).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float downloaded, sent;
        byte[] body = new byte[0];
        string errorText;
        Texture2D tex;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) Fetch(postData, headers).GetAwaiter().GetResult();
            else Task.Run(() => Fetch(postData, headers));
        }

        /// <summary>
        /// The version is ignored and nothing is cached: each call downloads again, while Unity
        /// reuses a bundle it has already cached under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public float progress => done ? 1f : downloaded;
        public float uploadProgress => done ? 1f : sent;
        public string error => done ? errorText : null;
        public byte[] bytes => done ? body : new byte[0];
        public int size => bytes.Length;
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public string data => text;

        public Texture2D texture
        {
            get
            {
                if (!done) return new Texture2D(2, 2);
                if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(body); }
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // No real bundle is decoded, so the result is the placeholder bundle from
                // AssetBundle.LoadFromMemory, while Unity decodes the downloaded bundle.
                if (ReferenceEquals(bundle, null)) bundle = AssetBundle.LoadFromMemory(bytes);
                return bundle;
            }
        }

        // The clip's length comes from the WAV or Ogg Vorbis header; any other data gives a clip of length 0.
        public AudioClip audioClip => GetAudioClip(true, false, AudioType.UNKNOWN);

        /// <summary>
        /// Only the WAV or Ogg header is read for the sample count, channels and rate, and no
        /// sample data is passed to the clip, while Unity decodes the audio. Other audio types,
        /// such as MPEG, give a clip of length 0 here.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            string name = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(url.Split('?')[0]));
            AudioClip clip = audioType == AudioType.WAV ? Wav(name, bytes, stream)
                : audioType == AudioType.OGGVORBIS ? OggVorbis(name, bytes, stream)
                : audioType == AudioType.UNKNOWN ? Wav(name, bytes, stream) ?? OggVorbis(name, bytes, stream) : null;
            return clip ?? AudioClip.Create(name, 0, 1, 44100, stream);
        }

        // An .ogv movie's sound track is its Vorbis stream.
        public MovieTexture movie => new MovieTexture { name = Path.GetFileNameWithoutExtension(url.Split('?')[0]), audioClip = OggVorbis("", bytes, true) };

        public void Dispose() { cancel.Cancel(); }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    body = await File.ReadAllBytesAsync(LocalPath(url), cancel.Token);
                }
                else
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        sent = 1f;
                        long length = response.Content.Headers.ContentLength ?? 0;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                        {
                            var chunk = new byte[81920];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, n);
                                if (length > 0) downloaded = Math.Min(1f, (float)buffer.Length / length);
                            }
                        }
                        body = buffer.ToArray();
                        if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { errorText = e.Message; }
            done = true;
        }

        // file:///C:/x -> C:/x, file:////abs and file:///abs -> /abs
        static string LocalPath(string fileUrl)
        {
            string path = Uri.UnescapeDataString(fileUrl.Substring("file://".Length));
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            while (path.StartsWith("//")) path = path.Substring(1);
            return path;
        }

        static AudioClip Wav(string name, byte[] d, bool stream)
        {
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return null;
            int channels = 0, rate = 0, bits = 0;
            for (int at = 12; at + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, at, 4);
                int size = BitConverter.ToInt32(d, at + 4);
                if (id == "fmt " && at + 24 <= d.Length)
                {
                    channels = BitConverter.ToInt16(d, at + 10);
                    rate = BitConverter.ToInt32(d, at + 12);
                    bits = BitConverter.ToInt16(d, at + 22);
                }
                else if (id == "data" && channels * bits >= 8)
                    return AudioClip.Create(name, Math.Min(size, d.Length - at - 8) / (channels * bits / 8), channels, rate, stream);
                at += 8 + size + (size & 1);
            }
            return null;
        }

        // Ogg pages: the Vorbis identification header gives channels and rate; the stream's last granule position is its sample count.
        static AudioClip OggVorbis(string name, byte[] d, bool stream)
        {
            int serial = 0, channels = 0, rate = 0;
            long samples = 0;
            bool found = false;
            for (int at = 0; at + 27 <= d.Length && Encoding.ASCII.GetString(d, at, 4) == "OggS";)
            {
                int segments = d[at + 26], body = at + 27 + segments, size = 0;
                for (int i = 0; i < segments && at + 27 + i < d.Length; i++) size += d[at + 27 + i];
                int pageSerial = BitConverter.ToInt32(d, at + 14);
                if (!found && body + 16 <= d.Length && d[body] == 1 && Encoding.ASCII.GetString(d, body + 1, 6) == "vorbis")
                {
                    found = true;
                    serial = pageSerial;
                    channels = d[body + 11];
                    rate = BitConverter.ToInt32(d, body + 12);
                }
                else if (found && pageSerial == serial && BitConverter.ToInt64(d, at + 6) > 0)
                    samples = BitConverter.ToInt64(d, at + 6);
                at = body + size;
            }
            return found ? AudioClip.Create(name, (int)samples, channels, rate, stream) : null;
        }
    }

    public class WWWForm
    {
        class Part { public string name, fileName, mimeType; public byte[] value; }

        readonly List<Part> parts = new List<Part>();
        readonly string boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        bool containsFiles;

        public void AddField(string fieldName, string value, Encoding e = null)
        {
            e = e ?? Encoding.UTF8;
            parts.Add(new Part { name = fieldName, value = e.GetBytes(value ?? ""), mimeType = "text/plain; charset=\"" + e.WebName + "\"" });
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            parts.Add(new Part { name = fieldName, value = contents, fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        // Like Unity: urlencoded while the form holds only fields, multipart/form-data once it holds binary data.
        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                if (!containsFiles)
                {
                    Write(string.Join("&", parts.Select(p => WebUtility.UrlEncode(p.name) + "=" + Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(p.value, 0, p.value.Length)))));
                    return body.ToArray();
                }
                foreach (var p in parts)
                {
                    Write("--" + boundary + "\r\nContent-Type: " + p.mimeType + "\r\nContent-disposition: form-data; name=\"" + p.name + "\"");
                    if (p.fileName != null) Write("; filename=\"" + p.fileName + "\"");
                    Write("\r\n\r\n");
                    body.Write(p.value, 0, p.value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
