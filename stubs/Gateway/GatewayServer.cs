// Stand-in for the payment gateway, which can't be had here: an HttpListener server on 127.0.0.1 that
// answers the calls ZalvaNix makes, computed from what it is sent.
//   POST /token                   {code, password}: a new token for a known app, its ent_id being the
//                                 app's place on the command line (1, 2, …)
//   POST /omp-event-webin/rest    the event call: the token must be this app_key's, and sign the MD5 of
//                                 "appkey=secret&body=<body>&token=<token>"; answers the method and body
//   POST any other path           with command_id: a POS command, whose keyt must be a known appkey;
//                                 else member certification: a card number of digits alone is certified
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gateway
{
    public class GatewayServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<string> appkeys = new List<string>();
        readonly Dictionary<string, string> secrets = new Dictionary<string, string>();
        readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public int Port { get; }

        /// <summary>
        /// Listens on the port (0: a free one) and knows the apps, each given as "appkey=secret".
        /// </summary>
        public GatewayServer(int port, params string[] apps)
        {
            foreach (string[] app in apps.Select(a => a.Split('=', 2)))
            {
                appkeys.Add(app[0]);
                secrets[app[0]] = app[1];
            }
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using var server = new GatewayServer(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("gateway stand-in on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose() => listener.Close();

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject reply;
                try { reply = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString, body); }
                catch (Exception ex) { reply = Refuse(ex.Message); }
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        JObject Answer(string path, NameValueCollection query, string body)
        {
            JToken req = JToken.Parse(body);
            if (path == "/token")
            {
                string appkey = (string)req["code"] ?? "";
                if (!secrets.TryGetValue(appkey, out string secret) || secret != (string)req["password"])
                    return Refuse("appkey或密码错误");
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = appkey;
                var data = new JObject { ["token"] = token, ["expires"] = 7200, ["ent_id"] = (appkeys.IndexOf(appkey) + 1).ToString() };
                return new JObject { ["returncode"] = "0", ["data"] = data };
            }
            if (path == "/omp-event-webin/rest")
            {
                string appkey = query["app_key"], token = query["token"] ?? "";
                if (!tokens.TryGetValue(token, out string owner) || owner != appkey)
                    return Refuse("token无效");
                string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(appkey + "=" + secrets[appkey] + "&body=" + body + "&token=" + token)));
                if (query["sign"] != sign)
                    return Refuse("签名错误");
                return new JObject { ["returncode"] = "0", ["data"] = new JObject { ["method"] = query["method"], ["body"] = req } };
            }
            JObject result;
            if (req["command_id"] != null)
            {
                if (!secrets.ContainsKey((string)req["keyt"] ?? ""))
                    return Flag("1", "keyt无效");
                result = (JObject)req;
                result["trade_no"] = Guid.NewGuid().ToString("N");
            }
            else
            {
                string card = (string)req["consumers_cardno"];
                if (string.IsNullOrEmpty(card) || !card.All(char.IsDigit))
                    return Flag("1", "会员卡号无效");
                result = new JObject { ["consumers_cardno"] = card, ["certify_type"] = req["certify_type"] };
            }
            result["ret_flag"] = "0";
            result["ret_msg"] = "";
            return new JObject { ["return_code"] = "0", ["data"] = result };
        }

        static JObject Flag(string retFlag, string retMsg)
        {
            return new JObject { ["return_code"] = "0", ["data"] = new JObject { ["ret_flag"] = retFlag, ["ret_msg"] = retMsg } };
        }

        /// <summary>
        /// A refusal, read by returncode or return_code, with the reason in return_msg and in data.
        /// </summary>
        static JObject Refuse(string reason)
        {
            return new JObject { ["returncode"] = "1", ["return_code"] = "1", ["return_msg"] = reason, ["data"] = reason };
        }
    }
}
