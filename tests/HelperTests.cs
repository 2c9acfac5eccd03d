using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Gateway;
using Xunit;
using ZalvaNix.Bussiness;
using ZalvaNix.InnerData;
using ZalvaNix.Utils;

namespace ZalvaNix.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The port is free when probed, so the URL serves as an unreachable address until a
        /// listener claims it.
        /// </summary>
        static string FreeUrl()
        {
            return "http://127.0.0.1:" + GatewayServer.FreePort() + "/";
        }

        /// <summary>
        /// Written by the listener's task and read by the test thread.
        /// </summary>
        static int unanswered;

        /// <summary>
        /// A loopback listener that answers each post with its token header and body, "|" between;
        /// a body "empty" gets an empty reply, and a body "unanswered" is counted and gets none.
        /// </summary>
        static HttpListener Echo(out string url)
        {
            url = FreeUrl();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // The context is left open with no response, so the client waits until its own
                    // timeout.
                    if (body == "unanswered")
                    {
                        unanswered++;
                        continue;
                    }
                    // When no token is passed the header is absent, so the reply starts with "|".
                    byte[] reply = Encoding.UTF8.GetBytes(body == "empty" ? "" : context.Request.Headers["X-AuthorizationToken"] + "|" + body);
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public void Posting_HandsBackTheReplyAndFailsOnAnEmptyOrUnreachableOne()
        {
            using (Echo(out string url))
            {
                string response = "";
                Assert.True(PosBussiness.PostTrans_Json(url, "{\"a\":1}", ref response, "T1"));
                Assert.Equal("T1|{\"a\":1}", response);
                // An empty reply counts as failure even though the HTTP exchange itself succeeded.
                Assert.False(PosBussiness.PostTrans_Json(url, "empty", ref response, "T1"));

                Assert.True(PosBussiness.PostTrans_Json(url, "{\"b\":2}", ref response));
                Assert.Equal("|{\"b\":2}", response);

                Assert.Equal("|a=1&b=2", PosBussiness.PostWebRequest(url, "a=1&b=2"));

                // A post that timed out may have reached the gateway: it is not sent again.
                Assert.False(PosBussiness.PostTrans_Json(url, "unanswered", ref response));
                // A count of exactly 1 shows the timed-out post was made once and not repeated.
                Assert.Equal(1, unanswered);
            }

            string unreachable = FreeUrl(), failed = "";
            // Nothing listens on this port, so posting fails both with and without a token, and
            // failed receives the network-error message.
            Assert.False(PosBussiness.PostTrans_Json(unreachable, "{}", ref failed, "T1"));
            Assert.False(PosBussiness.PostTrans_Json(unreachable, "{}", ref failed));
            Assert.StartsWith("接口网络再次访问异常：", failed);
        }

        [Fact]
        public void RSAEncrypt_GivesWhatThePrivateKeyDecrypts()
        {
            using RSA rsa = RSA.Create(1024);
            string path = Path.GetTempFileName();
            // The file holds the modulus alone as Base64, and the ciphertext must decrypt under
            // the private key with PKCS#1 v1.5 padding.
            File.WriteAllText(path, Convert.ToBase64String(rsa.ExportParameters(false).Modulus));
            string encrypted = PosBussiness.RSAEncrypt(path, "卡号6001");
            File.Delete(path);
            Assert.Equal("卡号6001", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.Pkcs1)));
        }

        [Fact]
        public void SmallHelpers()
        {
            var pairs = new SortedDictionary<string, string> { { "b", "2" }, { "c", "" }, { "a", "1" } };
            // The pair with an empty value is dropped, and the rest are joined in key order.
            Assert.Equal("a=1&b=2", WebUtils.CreateLinkString(pairs));

            Assert.Equal("WECHAT", CommonData.GetChannelType(ChannelType.CT_WX));
            Assert.Equal("YLEWM", CommonData.GetChannelType(ChannelType.CT_YLEWM));
            // An enum value with no mapping gives an empty string.
            Assert.Equal("", CommonData.GetChannelType((ChannelType)99));

            // GetTimeStamp rounds to the nearest millisecond.
            long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long stamp = long.Parse(PosBussiness.GetTimeStamp());
            // The +1 allows for rounding up to the next millisecond.
            Assert.InRange(stamp, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 1);
        }
    }
}
