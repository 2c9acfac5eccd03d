using Newtonsoft.Json.Linq;
using Xunit;
using ZalvaNix.Bussiness;
using ZalvaNix.Data;
using ZalvaNix.InnerData;
using ZalvaNix.Proc;

namespace ZalvaNix.Tests
{
    public class CertifyTests
    {
        /// <summary>
        /// Mirrors the signature the PosProc Func_ methods share, so one helper can drive any of
        /// them.
        /// </summary>
        delegate bool Func(P_Innner_Request reqObj, out object resObj, out string msg);

        static P_Innner_Request FromDatabase(object data)
        {
            // With no Url set, the parameters are read from the interface_param row for T, S1, 01.
            return new P_Innner_Request { TradeType = "VIPCERTIFY", InterfaceId = "T", StoreId = "S1", Sktno = "01", Data = data };
        }

        static P_Innner_Request FromRequest(string appkey, object data)
        {
            return new P_Innner_Request { TradeType = "VIPCERTIFY", Url = Stand.Url, AppKey = appkey, Appsecret = Stand.Secret, Data = data };
        }

        /// <summary>
        /// On a false result the assertion fails with the call's own message. Otherwise resObj is
        /// the gateway's data as a JSON string.
        /// </summary>
        static JObject Call(Func func, P_Innner_Request request)
        {
            Assert.True(func(request, out object resObj, out string msg), msg);
            return JObject.Parse((string)resObj);
        }

        [Fact]
        public void VipCertify_CertifiesTheCard()
        {
            var card = new { consumers_cardno = "6001", certify_type = "1" };
            Assert.Equal("6001", (string)Call(PosProc.Func_VIPCERTIFY, FromRequest(Stand.AppKey, card))["consumers_cardno"]);

            // Only Url is filled in, and certification is still expected to succeed.
            var param = new InterfaceParam { Url = Stand.Url };
            Assert.True(PosBussiness.Proc_VIPCERTIFY(param, new P_VIPCERTIFY { consumers_cardno = "6002", certify_type = "1" }, out string res, out string msg), msg);
            Assert.Equal("6002", (string)JObject.Parse(res)["consumers_cardno"]);
        }

        [Theory]
        [InlineData("POSPAY")]
        [InlineData("PAYCERTIFY")]
        [InlineData("FINISHCERTIFY")]
        [InlineData("RETURNCERTIFY")]
        public void Command_SetsTheParametersAndDefaultsShopAndTerminal(string command)
        {
            Func func = command switch
            {
                "POSPAY" => PosProc.Func_POSPAY,
                "PAYCERTIFY" => PosProc.Func_PAYCERTIFY,
                "FINISHCERTIFY" => PosProc.Func_FINISHCERTIFY,
                _ => PosProc.Func_RETURNCERTIFY
            };
            // The X values are overwritten. command_id becomes the method's own name, keyt becomes
            // the row's appkey and channel_code becomes the row's channel, 24. shop_id and
            // terminal_id are left empty and fall back to the store S1 and terminal 01.
            JObject sent = Call(func, FromDatabase(new { command_id = "X", keyt = "X", channel_code = "X" }));
            Assert.Equal(command, (string)sent["command_id"]);
            Assert.Equal(Stand.AppKey, (string)sent["keyt"]);
            Assert.Equal("24", (string)sent["channel_code"]);
            Assert.Equal("S1", (string)sent["shop_id"]);
            Assert.Equal("01", (string)sent["terminal_id"]);
            Assert.False(string.IsNullOrEmpty((string)sent["trade_no"]));

            // Without database parameters the channel is still expected to be 24, and the shop_id
            // and terminal_id given in the data are kept as sent.
            sent = Call(func, FromRequest(Stand.AppKey, new { shop_id = "S9", terminal_id = "09" }));
            Assert.Equal("24", (string)sent["channel_code"]);
            Assert.Equal("S9", (string)sent["shop_id"]);
            Assert.Equal("09", (string)sent["terminal_id"]);
        }

        [Fact]
        public void PosPayNew_SendsTheRequestAsItIs()
        {
            var param = new InterfaceParam { Url = Stand.Url, Appkey = Stand.AppKey, ChannelCode = "24", FDBH = "S1", SKTNO = "01" };
            Assert.True(PosBussiness.Proc_POSPAY_New(param, new { command_id = "POSPAY", keyt = Stand.AppKey, amount = 5 }, out string res, out string msg), msg);
            JObject sent = JObject.Parse(res);
            Assert.Equal(5, (int)sent["amount"]);
            // The body is posted unchanged. Although param carries a channel, store and terminal,
            // none of them is added.
            Assert.Null(sent["channel_code"]);
            Assert.Null(sent["shop_id"]);
        }

        [Fact]
        public void Certify_ReportsTheCheckedMistakes()
        {
            Assert.False(PosProc.Func_VIPCERTIFY(FromDatabase(new { consumers_cardno = "", certify_type = "1" }), out object resObj, out string msg));
            Assert.Equal("会员卡号或类型无效", msg);
            Assert.False(PosProc.Func_VIPCERTIFY(FromDatabase(new { consumers_cardno = "6001" }), out resObj, out msg));
            Assert.Equal("会员卡号或类型无效", msg);

            Assert.False(PosProc.Func_VIPCERTIFY(FromDatabase(new { consumers_cardno = "60x1", certify_type = "1" }), out resObj, out msg));
            Assert.Equal("会员卡号无效", msg);

            Assert.False(PosProc.Func_POSPAY(FromRequest("nobody", new { }), out resObj, out msg));
            Assert.Equal("keyt无效", msg);
        }
    }
}
