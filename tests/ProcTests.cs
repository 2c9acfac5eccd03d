using CommonService.PubData;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalvaNix.InnerData;
using ZalvaNix.Proc;

namespace ZalvaNix.Tests
{
    public class ProcTests
    {
        static R_Innner_Resp General(string request, bool ok, out MsgInfo msgInfo)
        {
            Assert.Equal(ok, PosProc.General(request, out object resObj, out msgInfo));
            return (R_Innner_Resp)resObj;
        }

        [Fact]
        public void General_CallsTheGatewayWithParametersFromRequestOrDatabase()
        {
            string data = "\"TradeType\":\"ORDERQUERY\",\"Data\":{\"order_no\":\"A1\"}";
            // These are two routes to the same call. Either Url, AppKey and Appsecret are given in
            // the request, or none of them is, and the row for T, S1, 01 is read from the
            // database.
            foreach (string parameters in new[]
            {
                "\"Url\":\"" + Stand.Url + "\",\"AppKey\":\"" + Stand.AppKey + "\",\"Appsecret\":\"" + Stand.Secret + "\"",
                "\"InterfaceId\":\"T\",\"StoreId\":\"S1\",\"Sktno\":\"01\""
            })
            {
                R_Innner_Resp res = General("{" + parameters + "," + data + "}", true, out MsgInfo msgInfo);
                Assert.Equal("0", res.ReturnCode);
                Assert.Equal("ORDERQUERY", (string)((JObject)res.Data)["method"]);
                Assert.Equal("A1", (string)((JObject)res.Data)["body"]["order_no"]);
                Assert.Null(msgInfo);
            }
        }

        [Fact]
        public void General_ReportsTheCheckedMistakes()
        {
            // Unparsable input yields no response object at all, only msgInfo with code 2001.
            Assert.Null(General("not json", false, out MsgInfo msgInfo));
            Assert.Equal("2001", msgInfo.Code);
            Assert.Equal("入参转化失败！", msgInfo.Message);

            General("{\"TradeType\":\"\"}", false, out msgInfo);
            Assert.Equal("接口操作类型错误！", msgInfo.Message);

            R_Innner_Resp res = General("{\"TradeType\":\"ORDERQUERY\",\"InterfaceId\":\"NONE\",\"StoreId\":\"S1\",\"Sktno\":\"01\"}", false, out msgInfo);
            Assert.Equal("-1", res.ReturnCode);
            Assert.StartsWith("未找到接口参数！接口:NONE", res.ReturnMsg);
            Assert.Equal(res.ReturnMsg, msgInfo.Message);

            string request = "{\"TradeType\":\"ORDERQUERY\",\"Url\":\"" + Stand.Url + "\",\"AppKey\":\"{0}\",\"Appsecret\":\"wrong\",\"Data\":{}}";
            res = General(request.Replace("{0}", "nobody"), false, out msgInfo);
            // The token step fails first, and its database message is returned with a prefix.
            Assert.Equal("token获取异常!未找到appkey:nobody", res.ReturnMsg);

            res = General(request.Replace("{0}", Stand.AppKey), false, out msgInfo);
            Assert.Equal("-1", res.ReturnCode);
            Assert.Equal("签名错误", res.ReturnMsg);
            Assert.Equal("签名错误", msgInfo.Message);
        }
    }
}
