using CommonService.Database;
using Xunit;
using ZalvaNix.Bussiness;
using ZalvaNix.Data;

namespace ZalvaNix.Tests
{
    public class TokenTests
    {
        [Fact]
        public void GetAccessToken_AsksOnceThenTakesTheSavedTokenUntilItExpires()
        {
            DbHelper.Execute("UPDATE access_token SET token = NULL WHERE appkey = $1", Stand.AppKey);
            R_GetAccessToken first = PosBussiness.GetAccessToken(Stand.AppKey, out string msg);
            Assert.False(string.IsNullOrEmpty(first.token));
            Assert.Equal("1", first.ent_id);

            // The stand-in hands out a new token on every ask: the same one is the saved one.
            R_GetAccessToken saved = PosBussiness.GetAccessToken(Stand.AppKey, out msg);
            Assert.Equal(first.token, saved.token);
            Assert.Equal("1", saved.ent_id);
            Assert.Equal(first.token, PosBussiness.GetAccessToken_Server(Stand.AppKey, out msg));

            // Moving expire_time one second into the past makes the cache read the token as null.
            // That forces a new fetch, and the next call then serves the new token from the cache.
            DbHelper.Execute("UPDATE access_token SET expire_time = now() - interval '1 second' WHERE appkey = $1", Stand.AppKey);
            string renewed = PosBussiness.GetAccessToken_Server(Stand.AppKey, out msg);
            Assert.NotEqual(first.token, renewed);
            Assert.Equal(renewed, PosBussiness.GetAccessToken(Stand.AppKey, out msg).token);
        }

        [Fact]
        public void GetAccessToken_RefusesAnUnknownAppkeyAndARefusedSecret()
        {
            Assert.Null(PosBussiness.GetAccessToken("nobody", out string msg));
            Assert.Equal("未找到appkey:nobody", msg);

            DbHelper.Execute("INSERT INTO access_token (appkey, appsecret, url) VALUES ($1, $2, $3) ON CONFLICT (appkey) DO UPDATE SET url = EXCLUDED.url", Stand.AppKey + "-x", "wrong", Stand.Url + "/token");
            Assert.Equal("", PosBussiness.GetAccessToken_Server(Stand.AppKey + "-x", out msg));
            Assert.Equal("appkey或密码错误", msg);
        }
    }
}
