// Stand-in for the game's server, which is not rebuilt. A plain HTTP host on 127.0.0.1 that answers each API action
// the client's GalreBexAPI sends (POST <ServerURL><action>, form fields ckey, csum, json) with a signed JSON reply
// built from a small user record per account and from the request, and serves the patch files (PatchFiles) on
// every other path. Start it in-process (new GameServer(port).Start(); ... Stop()) or from Program.Main.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        Thread thread;

        public GameServer(int port)
        {
            Port = port;
            listener.Prefixes.Add(BaseUrl);
        }

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
        /// <summary>The address the client's GalreBexVariable.ServerURL is set to.</summary>
        public string ApiUrl { get { return BaseUrl + "api/"; } }
        /// <summary>The accounts, by login id.</summary>
        public UserStore Users { get; } = new UserStore();
        /// <summary>Changes each reply text after it is signed (tests: a reply altered on the way).</summary>
        public Func<string, string> AlterReply { get; set; }

        /// <summary>A port that is free on 127.0.0.1 now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread?.Join(2000);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception ex) { Console.Error.WriteLine("GameServer: " + ex); }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            byte[] body;
            string contentType;
            if (path.StartsWith("/api/"))
            {
                string form;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
                string reply;
                lock (gate) reply = Api(path.Substring(5), ParseForm(form, context.Request.ContentType));
                body = Encoding.UTF8.GetBytes(reply);
                contentType = "application/json; charset=utf-8";
            }
            else if (!PatchFiles.TryServe(path, out body, out contentType))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>Answers one API call: checks the request's csum, finds the session's account and runs the action.</summary>
        public string Api(string action, Dictionary<string, string> form)
        {
            string json, csum, ckey;
            form.TryGetValue("json", out json);
            form.TryGetValue("csum", out csum);
            form.TryGetValue("ckey", out ckey);
            if (json == null || csum == null || !string.Equals(csum, Security.Csum(json), StringComparison.OrdinalIgnoreCase))
                return Error(ErrorCodes.CheckSum);
            Request request;
            try { request = new Request(action, json, ckey ?? string.Empty); }
            catch (JsonException) { return Error(ErrorCodes.CheckSum); }
            Func<Request, Dictionary<string, object>> handler;
            if (!actions.TryGetValue(action, out handler)) return Error(ErrorCodes.DbSearch);
            if (!sessionless.Contains(action))
            {
                request.User = Users.BySession(request.S("skey"));
                if (request.User == null) return Error(ErrorCodes.Session);
            }
            Dictionary<string, object> reply;
            try { reply = handler(request); }
            catch (ApiError error) { return Error(error.Code); }
            string serverKey = Security.RandomText(8);
            reply["ckey"] = serverKey;
            foreach (string key in request.Encrypt) reply[key] = Security.Encrypt(Convert.ToString(reply[key]), serverKey);
            return Sign(Write(reply));
        }

        /// <summary>Puts the csum pair first: removing it gives back the signed text.</summary>
        string Sign(string text)
        {
            string sum = "\"csum\":\"" + Security.Csum(text) + "\"";
            string signed = text == "{}" ? "{" + sum + "}" : "{" + sum + "," + text.Substring(1);
            return AlterReply != null ? AlterReply(signed) : signed;
        }

        static string Error(int code)
        {
            return "{\"errcode\":" + code + "}";
        }

        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Write(object value)
        {
            return JsonSerializer.Serialize(value, writeOptions);
        }

        static Dictionary<string, string> ParseForm(string body, string contentType)
        {
            var form = new Dictionary<string, string>();
            if (contentType != null && contentType.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int nameAt = part.IndexOf("name=\""), split = part.IndexOf("\r\n\r\n");
                    if (nameAt < 0 || split < 0) continue;
                    string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
                    form[name] = part.Substring(split + 4).TrimEnd('\r', '\n', '-');
                }
                return form;
            }
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }
    }

    /// <summary>The server's error codes the client knows (GalreBex.ErrorCode).</summary>
    public static class ErrorCodes
    {
        public const int Session = 10000003;
        public const int UserName = 10000005;
        public const int CheetCoin = 10000030;
        public const int AlreadyFriend = 10000031;
        public const int NotFriendCode = 10000036;
        public const int CheckSum = 10000058;
        public const int MyFriendMax = 10000073;
        public const int SlotId = 10000083;
        public const int CostOff = 10000086;
        public const int DuplicationOrder = 10000102;
        public const int CasinoToken = 10000114;
        public const int DbSearch = 20000001;
    }

    public class ApiError : Exception
    {
        public ApiError(int code) { Code = code; }
        public int Code { get; private set; }
    }

    /// <summary>One API call: its action, its JSON values, the client's ckey and the session's account.</summary>
    public class Request
    {
        readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        public Request(string action, string json, string ckey)
        {
            Action = action;
            Ckey = ckey;
            using (var doc = JsonDocument.Parse(json))
                foreach (var p in doc.RootElement.EnumerateObject()) values[p.Name] = p.Value.Clone();
        }

        public string Action { get; private set; }
        public string Ckey { get; private set; }
        public UserRecord User { get; set; }
        /// <summary>Reply keys to send encrypted with the reply's ckey (the client reads them through RatioDecript).</summary>
        public List<string> Encrypt { get; } = new List<string>();

        public bool Has(string key) { return values.ContainsKey(key); }

        public string S(string key)
        {
            JsonElement v;
            if (!values.TryGetValue(key, out v)) return string.Empty;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        public long L(string key, long otherwise = 0)
        {
            long n;
            return long.TryParse(S(key), out n) ? n : otherwise;
        }

        public int I(string key, int otherwise = 0) { return (int)L(key, otherwise); }

        /// <summary>A value the client sent through RatioEncript, in plain text.</summary>
        public string Plain(string key)
        {
            try { return Security.Decrypt(S(key), Ckey); }
            catch (FormatException) { return string.Empty; }
        }

        /// <summary>A list of numbers sent as "1,2,3" or "[1,2,3]".</summary>
        public List<int> Ints(string key, bool encrypted = false)
        {
            var list = new List<int>();
            foreach (string part in (encrypted ? Plain(key) : S(key)).Trim('[', ']').Split(','))
            {
                int n;
                if (int.TryParse(part.Trim(), out n)) list.Add(n);
            }
            return list;
        }
    }
}
