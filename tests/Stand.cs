using CommonService.Database;
using Gateway;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaNix.Tests
{
    /// <summary>
    /// The gateway stand-in, started in-process once, and the rows the tests use: the app AppKey,
    /// whose token is asked for at the stand-in, and its interface parameters at store S1, terminal 01.
    /// </summary>
    static class Stand
    {
        public const string AppKey = "testapp", Secret = "testsecret";
        public static readonly GatewayServer Gateway = new GatewayServer(0, AppKey + "=" + Secret);
        public static readonly string Url = "http://127.0.0.1:" + Gateway.Port;

        static Stand()
        {
            DbHelper.Execute("INSERT INTO access_token (appkey, appsecret, url) VALUES ($1, $2, $3) ON CONFLICT (appkey) DO UPDATE SET appsecret = EXCLUDED.appsecret, url = EXCLUDED.url, token = NULL", AppKey, Secret, Url + "/token");
            DbHelper.Execute("INSERT INTO interface_param VALUES ($1, $2, $3, $4, $5, $6, $7) ON CONFLICT (interface_id, store_id, sktno) DO UPDATE SET url = EXCLUDED.url", "T", "S1", "01", AppKey, Secret, Url, "24");
        }
    }
}
