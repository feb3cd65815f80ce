// Stands in for the game server (the Garmerel design server at Main.initialUrl and the apiUrl/staticUrl
// its canvas call gives): an HttpListener on 127.0.0.1 and a free port, answering the methods the
// game's requests call from the in-memory GameState, and serving the uploaded photos as static files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Urls: &lt;base&gt;/design-&lt;platform&gt;/[&lt;hostId&gt;/]&lt;method&gt; for the api, &lt;base&gt;/static/&lt;path&gt;
    /// for files. Requests name their player by "authvars" (platformId); register makes one. A
    /// request with no player id gets 403, bad arguments 400, unknown methods and files 404.
    /// </summary>
    public class LocalGameServer
    {
        private const string API_PATH = "design";
        private const string STATIC_PATH = "static";

        private readonly object _lock = new object();
        private readonly string _libraryFolder;
        private HttpListener _listener;
        private Task _loop;
        private string _root;
        private string _hostId;

        public GameState State { get; private set; }

        /// <summary>
        /// libraryFolder holds the Library_&lt;locale&gt;.txt files the "lib" method serves; without
        /// one the server has no library update.
        /// </summary>
        public LocalGameServer(string libraryFolder = null)
        {
            _libraryFolder = libraryFolder;
            State = new GameState();
        }

        /// <summary>
        /// Host to give the game as Main.initialUrl.
        /// </summary>
        public string InitialUrl
        {
            get { return _root + API_PATH; }
        }

        public string StaticUrl
        {
            get { return _root + STATIC_PATH + "/"; }
        }

        /// <summary>
        /// Listens on a free loopback port and returns the initial url.
        /// </summary>
        public string Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                int port = FindFreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (attempt >= 5)
                    {
                        throw;
                    }
                    continue;
                }
                _listener = listener;
                _root = "http://127.0.0.1:" + port + "/";
                _hostId = port.ToString();
                break;
            }
            _loop = Task.Run(Loop);
            return InitialUrl;
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Stop();
            _listener.Close();
            try
            {
                _loop.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
            _listener = null;
        }

        private static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Loop()
        {
            var listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            byte[] reply;
            string contentType = "application/json";
            try
            {
                string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (segments.Length >= 2 && segments[0] == STATIC_PATH)
                {
                    reply = GetFile(string.Join("/", segments.Skip(1)));
                    contentType = "application/octet-stream";
                }
                else if (segments.Length >= 2 && segments[0].StartsWith(API_PATH + "-"))
                {
                    byte[] body;
                    using (var stream = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(stream);
                        body = stream.ToArray();
                    }
                    var args = new RequestArgs(context.Request.QueryString, context.Request.ContentType, body);
                    string text;
                    lock (_lock)
                    {
                        text = Call(segments[segments.Length - 1], args, context.Request.UserAgent);
                    }
                    reply = Encoding.UTF8.GetBytes(text);
                }
                else
                {
                    throw new NotFoundException(context.Request.Url.AbsolutePath);
                }
            }
            catch (BadRequestException e)
            {
                status = 400;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (ForbiddenException e)
            {
                status = 403;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (NotFoundException e)
            {
                status = 404;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (Exception e)
            {
                status = 400;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }

            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private byte[] GetFile(string path)
        {
            lock (_lock)
            {
                byte[] data;
                if (State.Files.TryGetValue(path, out data))
                {
                    return data;
                }
            }
            throw new NotFoundException(path);
        }

        private string Call(string method, RequestArgs args, string userAgent)
        {
            switch (method)
            {
                case "canvas":
                    return Canvas(userAgent).ToString();
                case "register":
                    return State.Register(args.Locale).ToString();
                case "lib":
                    return Library(args.Locale);
                case "log":
                    State.AddLog(State.FindPlayer(args.PlatformId), args);
                    return "{}";
                case "stat.logger":
                    State.Stats.Add(args.Get("data") ?? string.Empty);
                    return "{}";
            }

            var player = State.FindOrAddPlayer(args.PlatformId, args.Locale);
            if (player == null)
            {
                throw new ForbiddenException("no player id");
            }

            switch (method)
            {
                case "sync":
                    return State.Sync(player, args.Get("game"), args.Locale).ToString();
                case "instadesign.create":
                    return State.CreateWork(player, args).ToString();
                case "instadesign.get":
                    return State.GetWorks(args.RequireInt("userId")).ToString();
                case "instadesign.topNew":
                    return State.TopNew(player, args.Get("filter"), args.GetInt("skip", 0), args.GetInt("limit", 0)).ToString();
                case "instadesign.topPop":
                    return State.TopPopular(args.Get("period"), args.GetInt("skip", 0), args.GetInt("limit", 0)).ToString();
                case "instadesign.like":
                    return State.Like(player, args.RequireInt("userId"), args.RequireInt("level"), args.RequireInt("index")).ToString();
                case "instadesign.likesCount":
                    return State.LikesCount(args.GetInt("userId", -1), args.GetInt("level", -1), args.GetInt("index", -1)).ToString();
                case "instadesign.likesHistory":
                    return State.LikesHistory(player, args.GetInt("limit", 0)).ToString();
                case "battle.get":
                    return State.GetBattle(player).ToString();
                case "battle.choose":
                    return State.ChooseBattle(player, args).ToString();
                case "battle.set":
                    return State.SetBattle(player, args).ToString();
                case "billing.callback":
                    return State.BillingCallback(player, args).ToString();
            }
            throw new NotFoundException("unknown method " + method);
        }

        /// <summary>
        /// Where the api and the static files are; the browser is read from the user agent
        /// ("Name/major.minor ...").
        /// </summary>
        private JObject Canvas(string userAgent)
        {
            string family = string.Empty, major = string.Empty, minor = string.Empty;
            if (!string.IsNullOrEmpty(userAgent))
            {
                string product = userAgent.Split(' ')[0];
                string[] parts = product.Split('/');
                family = parts[0];
                if (parts.Length > 1)
                {
                    string[] version = parts[1].Split('.');
                    major = version[0];
                    minor = version.Length > 1 ? version[1] : string.Empty;
                }
            }

            var game = new JObject
            {
                ["apiUrl"] = InitialUrl,
                ["staticUrl"] = StaticUrl,
                ["pid"] = _hostId,
                ["browser"] = new JObject { ["family"] = family, ["major"] = major, ["minor"] = minor }
            };
            return new JObject { ["data"] = new JObject { ["swf"] = new JObject { ["flashvars"] = new JObject { ["_game"] = new JObject { ["game"] = game } } } } };
        }

        /// <summary>
        /// The library of the requester's locale, or an empty reply (no update) when there is
        /// none.
        /// </summary>
        private string Library(string locale)
        {
            if (string.IsNullOrEmpty(_libraryFolder) || string.IsNullOrEmpty(locale))
            {
                return string.Empty;
            }
            string path = Path.Combine(_libraryFolder, "Library_" + locale.ToLower() + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        private class ForbiddenException : Exception
        {
            public ForbiddenException(string message) : base(message) {}
        }

        private class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) {}
        }
    }
}
