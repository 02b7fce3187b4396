// Stand-in for the Unity engine's WWW and WWWForm (not the real engine): HttpClient off the main thread, results handed over on a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>The body: name=value pairs, url-encoded UTF-8, joined by '&amp;'.</summary>
        internal byte[] Encode()
        {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in fields)
            {
                if (body.Length > 0)
                {
                    body.Append('&');
                }
                body.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }
            return Encoding.UTF8.GetBytes(body.ToString());
        }
    }

    /// <summary>
    /// The hosts setting: every http(s) authority the scripts name is sent to the loopback address it maps to;
    /// an authority not in the table gets no route. 127.0.0.1 and localhost go through as they are.
    /// </summary>
    internal static class Hosts
    {
        public const string NoRoute = "Cannot resolve destination host";

        /// <summary>The URL to really send to, or null with the error to give.</summary>
        public static string Route(string url, out string error)
        {
            error = null;
            int start = url.IndexOf("://", StringComparison.Ordinal) + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            if (end < 0)
            {
                end = url.Length;
            }
            string authority = url.Substring(start, end - start);
            string host = authority.Split(':')[0];
            if (host == "127.0.0.1" || host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            string target;
            if (Table().TryGetValue(authority, out target))
            {
                return url.Substring(0, start) + target + url.Substring(end);
            }
            error = NoRoute;
            return null;
        }

        static Dictionary<string, string> Table()
        {
            Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string file = Settings.HostsFile;
            if (!File.Exists(file))
            {
                return table;
            }
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Split('#')[0].Trim();
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    table[parts[0]] = parts[1];
                }
            }
            return table;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false });

        readonly string address;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        // Written by the worker; handed over to the fields below on the main thread.
        byte[] resultBytes;
        string resultError;
        long received;
        long total;
        // Seen by the scripts; set on the main thread only.
        bool done;
        byte[] data;
        string failure;

        public WWW(string url)
            : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.Encode())
        {
        }

        WWW(string url, byte[] postData)
        {
            address = url;
            string local = LocalPath(url);
            string target = null;
            if (local == null)
            {
                string error = "Malformed URL";
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    target = Hosts.Route(url, out error);
                }
                if (target == null)
                {
                    // Fails at once, as a phone with no route would; nothing is sent.
                    failure = error;
                    data = new byte[0];
                    done = true;
                    return;
                }
            }
            PendingWork.Begin();
            CancellationToken token = cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    resultBytes = local != null ? await ReadFile(local, token) : await Send(url, postData, token);
                }
                catch (Exception e)
                {
                    resultError = Describe(e, token);
                }
                EngineLoop.RunOnMainThread(Finish);
            });
        }

        /// <summary>The file a file:// URL (or a plain absolute path, as streamingAssetsPath gives) names, else null.</summary>
        static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                while (path.StartsWith("//", StringComparison.Ordinal))
                {
                    path = path.Substring(1);
                }
                return path;
            }
            return url.Contains("://") || !Path.IsPathRooted(url) ? null : url;
        }

        async Task<byte[]> ReadFile(string path, CancellationToken token)
        {
            if (!File.Exists(path))
            {
                throw new IOException("Couldn't open file " + path);
            }
            total = new FileInfo(path).Length;
            byte[] content = await File.ReadAllBytesAsync(path, token);
            received = content.Length;
            return content;
        }

        /// <summary>Sends the request to the routed address, following redirects through the hosts setting too.</summary>
        async Task<byte[]> Send(string url, byte[] postData, CancellationToken token)
        {
            for (int hop = 0; ; hop++)
            {
                string error;
                string target = Hosts.Route(url, out error);
                if (target == null)
                {
                    throw new HttpRequestException(error);
                }
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    int status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location != null && hop < 8)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).AbsoluteUri;
                        postData = status == 307 || status == 308 ? postData : null;
                        continue;
                    }
                    total = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream body = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                    {
                        byte[] buffer = new byte[81920];
                        int count;
                        while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            body.Write(buffer, 0, count);
                            Interlocked.Add(ref received, count);
                        }
                    }
                    if (status >= 400)
                    {
                        resultError = status + " " + response.ReasonPhrase;
                    }
                    return body.ToArray();
                }
            }
        }

        static string Describe(Exception e, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return "Request aborted";
            }
            if (e is TaskCanceledException)
            {
                return "Request timeout";
            }
            if (e.InnerException is SocketException)
            {
                return "Cannot connect to destination host";
            }
            return e.Message;
        }

        /// <summary>Runs on the main thread at the start of a frame: the request is done from now on.</summary>
        void Finish()
        {
            data = resultBytes ?? new byte[0];
            failure = resultError;
            done = true;
            PendingWork.End();
        }

        public string url
        {
            get { return address; }
        }

        public bool isDone
        {
            get { return done; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public float progress
        {
            get
            {
                if (done)
                {
                    return 1f;
                }
                long size = Interlocked.Read(ref total);
                return size > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / size) : 0f;
            }
        }

        /// <summary>Null on success; otherwise the HTTP status line or what went wrong.</summary>
        public string error
        {
            get { return failure; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return DecodeText(data); }
        }

        /// <summary>A new texture decoded from the bytes each time, or null when there are none or they are not an image.</summary>
        public Texture2D texture
        {
            get { return done && failure == null ? Texture2D.Decode(data, Path.GetFileName(address.Split('?')[0])) : null; }
        }

        /// <summary>Aborts a request still running.</summary>
        public void Dispose()
        {
            cancel.Cancel();
        }

        /// <summary>UTF-8 text without a byte-order mark.</summary>
        internal static string DecodeText(byte[] content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            int skip = content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(content, skip, content.Length - skip);
        }
    }
}
