// Stand-in for the video upload endpoints the video management program calls: the product's own
// resumable upload service (/VodVideo/Videos/GetRsume, /VodVideo/Videos/UploadVideo) and the
// Netease VOD service (upload init, upload host, fragment upload and offset query, video id query).
// It is also the file storage for posters and images (/storage/upload, /storage/<name>), and serves
// the home page's /HomePage/API/Connect.json, which the client times to rate its connection. Uploads
// are kept in a local folder; nothing is transcoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VodHttpServer
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 answering the upload calls.
    /// </summary>
    public class VodServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly object _lock = new object();
        private readonly Dictionary<string, long> _customSizes = new Dictionary<string, long>();
        private readonly Dictionary<string, long> _vids = new Dictionary<string, long>();

        /// <summary>
        /// The base address, e.g. http://127.0.0.1:8090.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The requests answered, as "METHOD path", in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// Starts listening on the port and storing uploads in the folder.
        /// </summary>
        public VodServer(int port, string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Where a stored upload lies: the custom service's file name, or "bucket/object" of Netease.
        /// </summary>
        public string PathOf(string name)
        {
            return Path.Combine(_folder, name);
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var status = 200;
            byte[] bytes;
            try
            {
                byte[] input;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    input = memory.ToArray();
                }
                string body;
                lock (_lock)
                {
                    Requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);
                    body = Route(request, input, ref status);
                }
                bytes = body == null
                    ? File.ReadAllBytes(PathOf(Path.Combine("storage", Path.GetFileName(request.Url.AbsolutePath))))
                    : Encoding.UTF8.GetBytes(body);
            }
            catch (Exception ex)
            {
                status = 500;
                bytes = Encoding.UTF8.GetBytes(ex.Message);
            }
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Route(HttpListenerRequest request, byte[] input, ref int status)
        {
            var path = request.Url.AbsolutePath;
            var query = request.QueryString;
            switch (path)
            {
                case "/VodVideo/Videos/GetRsume":
                    return CustomOffset(query["md5str"]);
                case "/VodVideo/Videos/UploadVideo":
                    return CustomUpload(query["filename"], request.Headers["Content-Range"], input, ref status);
                case "/app/vod/upload/init":
                    return NeteaseInit(JObject.Parse(Encoding.UTF8.GetString(input)));
                case "/lbs":
                    // The upload host this answers points back at this server's own /nos path, so
                    // every fragment and offset query comes here; the real Netease location
                    // service hands out its own upload nodes instead.
                    return JsonConvert.SerializeObject(new { code = 200, lbs = Url + "/lbs", upload = new[] { Url + "/nos" } });
                case "/app/vod/video/query":
                    return NeteaseQuery(JObject.Parse(Encoding.UTF8.GetString(input)));
                case "/HomePage/API/Connect.json":
                    return "{\"Connected\":true}";
            }
            if (path == "/storage/upload")
            {
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(query["name"] ?? string.Empty);
                Directory.CreateDirectory(PathOf("storage"));
                File.WriteAllBytes(PathOf(Path.Combine("storage", name)), input);
                return Url + "/storage/" + name;
            }
            if (path.StartsWith("/storage/") && File.Exists(PathOf(Path.Combine("storage", Path.GetFileName(path)))))
            {
                return null;
            }
            if (path.StartsWith("/nos/"))
            {
                return request.HttpMethod == "POST"
                    ? NeteaseFragment(path.Substring(5), query, input, ref status)
                    : NeteaseOffset(path.Substring(5), ref status);
            }
            status = 404;
            return "not found";
        }

        /// <summary>
        /// "offset&amp;url": the bytes stored so far, and the file's address once it is whole.
        /// </summary>
        private string CustomOffset(string fileName)
        {
            var file = PathOf(Path.GetFileName(fileName));
            var stored = File.Exists(file) ? new FileInfo(file).Length : 0;
            var whole = _customSizes.TryGetValue(fileName, out var size) && stored == size;
            return "\"" + stored + "&" + (whole ? Url + "/VodVideo/Videos/" + fileName : string.Empty) + "\"";
        }

        /// <summary>
        /// Appends one chunk; its Content-Range must start at the stored length and end at its
        /// last byte.
        /// </summary>
        private string CustomUpload(string fileName, string contentRange, byte[] input, ref int status)
        {
            var range = (contentRange ?? string.Empty).Replace("bytes ", string.Empty).Split('-', '/');
            var file = PathOf(Path.GetFileName(fileName));
            var stored = File.Exists(file) ? new FileInfo(file).Length : 0;
            if (range.Length != 3 || long.Parse(range[0]) != stored || long.Parse(range[1]) != stored + input.Length - 1)
            {
                status = 416;
                return "bad Content-Range " + contentRange + " for " + input.Length + " bytes at " + stored;
            }
            _customSizes[fileName] = long.Parse(range[2]);
            using (var output = new FileStream(file, FileMode.Append, FileAccess.Write))
            {
                output.Write(input, 0, input.Length);
            }
            return CustomOffset(fileName);
        }

        private string NeteaseInit(JObject body)
        {
            var objectName = Guid.NewGuid().ToString("N") + Path.GetExtension((string)body["originFileName"]);
            Directory.CreateDirectory(PathOf("vod-bucket"));
            File.WriteAllBytes(PathOf(Path.Combine("vod-bucket", objectName)), new byte[0]);
            var ret = new { xNosToken = Guid.NewGuid().ToString("N"), bucket = "vod-bucket", objectName };
            return JsonConvert.SerializeObject(new { code = 200, ret });
        }

        /// <summary>
        /// Appends one fragment at its offset; "complete=true" marks the object whole.
        /// </summary>
        private string NeteaseFragment(string key, System.Collections.Specialized.NameValueCollection query, byte[] input, ref int status)
        {
            var file = PathOf(key);
            var stored = File.Exists(file) ? new FileInfo(file).Length : -1;
            if (stored < 0 || long.Parse(query["offset"] ?? "-1") != stored)
            {
                status = 400;
                return JsonConvert.SerializeObject(new { errMsg = "offset does not match " + stored });
            }
            using (var output = new FileStream(file, FileMode.Append, FileAccess.Write))
            {
                output.Write(input, 0, input.Length);
            }
            if (query["complete"] == "true")
            {
                _vids[Path.GetFileName(key)] = _vids.Count + 1000;
            }
            return JsonConvert.SerializeObject(new { requestId = Guid.NewGuid().ToString("N"), offset = stored + input.Length, context = key });
        }

        private string NeteaseOffset(string key, ref int status)
        {
            var file = PathOf(key);
            if (!File.Exists(file))
            {
                status = 404;
                return JsonConvert.SerializeObject(new { errMsg = "no such object" });
            }
            return JsonConvert.SerializeObject(new { requestId = Guid.NewGuid().ToString("N"), offset = new FileInfo(file).Length, context = key });
        }

        private string NeteaseQuery(JObject body)
        {
            var list = body["objectNames"].Select(n => (string)n).Where(_vids.ContainsKey)
                .Select(n => new { objectName = n, vid = _vids[n], imgId = 0 }).ToList();
            return JsonConvert.SerializeObject(new { code = 200, ret = new { count = list.Count, list } });
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            _listener.Close();
        }
    }
}
