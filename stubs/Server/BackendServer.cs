// Stand-in for the app's backend server: the HTTP listener on loopback and the reply helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace Backend
{
    public partial class BackendServer
    {
        private HttpListener listener;
        private Thread loop;

        /// <summary>The port given to Start (0 before).</summary>
        public int Port { get; private set; }

        /// <summary>Where each request is logged ("GET /path -> 200"); null for none.</summary>
        public Action<string> Log;

        /// <summary>dataDir: the seed-data folder; bundlesDir: the folder of book bundle folders.
        /// Defaults: Data and Bundles next to the binary.</summary>
        public BackendServer(string dataDir = null, string bundlesDir = null)
        {
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "Data");
            BundlesDir = bundlesDir ?? Path.Combine(AppContext.BaseDirectory, "Bundles");
            CoverPng = File.ReadAllBytes(Path.Combine(DataDir, "cover.png"));
            LoadSeed();
        }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Accept) { IsBackground = true, Name = "BackendServer" };
            loop.Start();
        }

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null)
            {
                l.Close();
            }
        }

        private void Accept()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                Task.Run(() => Serve(ctx));
            }
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json; charset=utf-8";
            public byte[] Body;
        }

        private void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            string path = ctx.Request.Url.AbsolutePath;
            try
            {
                Dictionary<string, string> fields = ReadFields(ctx.Request);
                lock (Sync)
                {
                    reply = Route(path, fields);
                }
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(e.ToString()) };
            }
            if (Log != null)
            {
                Log(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + reply.Status);
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>Query fields merged with url-encoded form fields (the form wins).</summary>
        private static Dictionary<string, string> ReadFields(HttpListenerRequest req)
        {
            var fields = new Dictionary<string, string>();
            Add(fields, req.Url.Query.TrimStart('?'));
            if (req.HasEntityBody && (req.ContentType == null || !req.ContentType.StartsWith("multipart/")))
            {
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    Add(fields, reader.ReadToEnd());
                }
            }
            return fields;
        }

        private static void Add(Dictionary<string, string> fields, string encoded)
        {
            var parsed = HttpUtility.ParseQueryString(encoded, Encoding.UTF8);
            foreach (string key in parsed.AllKeys)
            {
                if (key != null)
                {
                    fields[key] = parsed[key];
                }
            }
        }

        private static Reply Json(object value)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
        }

        private static Reply Ok(object obj)
        {
            return Json(new Dictionary<string, object> { { "bizSucc", true }, { "errCode", "" }, { "errMsg", "" }, { "obj", obj ?? new Dictionary<string, object>() } });
        }

        private static Reply OkList(IEnumerable list)
        {
            return Json(new Dictionary<string, object> { { "bizSucc", true }, { "errCode", "" }, { "errMsg", "" }, { "listObject", list } });
        }

        private static Reply Fail(string code, string msg)
        {
            return Json(new Dictionary<string, object> { { "bizSucc", false }, { "errCode", code }, { "errMsg", msg } });
        }

        private static Reply NotFound()
        {
            return new Reply { Status = 404, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes("Not Found") };
        }

        private static Reply Bytes(byte[] data, string type)
        {
            return new Reply { ContentType = type, Body = data };
        }

        /// <summary>A book as the callers read it: every field a string.</summary>
        private static Dictionary<string, object> BookJson(Book b)
        {
            return new Dictionary<string, object>
            {
                { "bookId", b.bookId }, { "bookName", b.bookName }, { "bookPublish", b.bookPublish },
                { "bookImg", b.bookImg }, { "bookSize", b.bookSize }, { "heat", b.heat },
                { "author", b.author }, { "bookDes", b.bookDes }, { "price", b.price },
                { "contentIntro", b.contentIntro }, { "authorIntro", b.authorIntro },
                { "courseOutline", b.courseOutline }, { "downloadUrl", b.downloadUrl },
            };
        }

        private List<Dictionary<string, object>> BooksJson(IEnumerable<string> bookIds)
        {
            return bookIds.Select(BookById).Where(b => b != null).Select(BookJson).ToList();
        }

        private static string Field(Dictionary<string, string> f, string name)
        {
            string v;
            return f.TryGetValue(name, out v) && v != null ? v : "";
        }
    }
}
