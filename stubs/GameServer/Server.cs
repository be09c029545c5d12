// Stand-in for the game's server (not rebuilt): an HttpListener on 127.0.0.1 that keeps its state
// in memory, seeded from seed.json. Protocol: a command is an HTTP POST of a form to
// <ServerUrl><command>; the reply is JSON {"code":int,"msg":string,"data":{...}}. Commands that
// need a signed-in user carry the form field "pauth" (see CheckPAuth). GET hot/<path> serves a
// hot-update file from Assets/ResourcesHot.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    public class Server
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        private readonly Dictionary<string, (Func<Request, Reply> handle, bool needUser)> _handlers = new Dictionary<string, (Func<Request, Reply>, bool)>();
        private HttpListener _listener;

        public ServerState State { get; }
        public Codec Codec { get; }
        public int Port { get; private set; }

        /// <summary>The checkout's root: the folder that holds Assets/ and stubs/.</summary>
        public static string RepoRoot
        {
            get
            {
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                            return d.FullName;
                throw new DirectoryNotFoundException("No checkout root above " + Directory.GetCurrentDirectory());
            }
        }

        public Server() : this(Path.Combine(RepoRoot, "stubs", "GameServer", "seed.json"))
        {
        }

        public Server(string seedPath)
        {
            State = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(seedPath), Json);
            Codec = new Codec(Path.Combine(RepoRoot, "Assets", "Resources", "Config", "GameConfig.json"));
            PlayerHandlers.Register(this);
            HotUpdateHandlers.Register(this);
            TaskHandlers.Register(this);
            MathWorldHandlers.Register(this);
        }

        /// <summary>Adds a command. A handler with needUser gets Request.User set from the pauth field.</summary>
        public void Add(string command, Func<Request, Reply> handle, bool needUser = true)
        {
            _handlers[command] = (handle, needUser);
        }

        /// <summary>Starts listening; port 0 takes a free one. Returns the port.</summary>
        public int Start(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                _listener = new HttpListener();
                _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                try
                {
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    _listener.Close();
                }
            }
            Task.Run(Loop);
            return Port;
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        /// <summary>For tests only: the pay status answers "bought" for this user from now on.</summary>
        public void SetPaid(string userId, bool paid)
        {
            lock (State)
                State.FindUser(userId).Paid = paid;
        }

        /// <summary>Runs a command on the state as if it had been posted.</summary>
        public Reply Dispatch(string command, Dictionary<string, string> form)
        {
            if (!_handlers.TryGetValue(command, out var handler))
                return Reply.Error(Reply.ParamError, "未知请求: " + command);
            Request request = new Request(form);
            lock (State)
            {
                if (handler.needUser)
                {
                    Reply error = CheckPAuth(request);
                    if (error != null)
                        return error;
                }
                return handler.handle(request);
            }
        }

        /// <summary>A pauth is Codec-encoded "userId|deviceId|mobile|new_user|timestamp|signature"; it expires after PauthValidDays.</summary>
        private Reply CheckPAuth(Request request)
        {
            string[] parts = Codec.Decrypt(request.Get("pauth")).Split('|');
            request.User = parts.Length == 6 ? State.FindUser(parts[0]) : null;
            if (request.User == null)
                return Reply.Error(Reply.PAuthInvalid, "登录信息无效，请重新登录");
            long.TryParse(parts[4], out long stamp);
            if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - stamp > State.PauthValidDays * 86400L)
                return Reply.Error(Reply.LoginExpired, "登录已过期，请重新登录");
            return null;
        }

        private async Task Loop()
        {
            HttpListener listener = _listener;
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
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
            byte[] body;
            if (context.Request.HttpMethod == "GET" && path.StartsWith("hot/"))
            {
                string file = HotUpdateHandlers.FilePath(path.Substring(4));
                body = file == null ? null : File.ReadAllBytes(file);
                context.Response.StatusCode = file == null ? 404 : 200;
                Console.WriteLine("GameServer: GET " + path + " -> " + context.Response.StatusCode);
            }
            else
            {
                string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                NameValueCollection query = HttpUtility.ParseQueryString(text);
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (string key in query.AllKeys)
                    if (key != null)
                        form[key] = query[key];
                Reply reply = Dispatch(path, form);
                Console.WriteLine("GameServer: " + path + " -> " + reply.Code);
                body = JsonSerializer.SerializeToUtf8Bytes(reply, Json);
                context.Response.ContentType = "application/json; charset=utf-8";
            }
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
