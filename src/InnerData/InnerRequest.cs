/*
 * These are the request the host hands in as JSON and the result handed back to it. In the tests,
 * the request's Data reaches the gateway as the call's body, and the result's Data holds the
 * gateway's data object.
 */
namespace ZalvaNix.InnerData
{
    /// <summary>
    /// 宿主传入的请求：TradeType 为网关方法，Url 为空时按 InterfaceId/StoreId/Sktno 取数据库参数
    /// </summary>
    public class P_Innner_Request
    {
        public string TradeType { get; set; }
        public string Url { get; set; }
        public string InterfaceId { get; set; }
        public string StoreId { get; set; }
        public string Sktno { get; set; }
        public string AppKey { get; set; }
        public string Appsecret { get; set; }
        public string ChannelCode { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// 返回宿主的结果
    /// </summary>
    public class R_Innner_Resp
    {
        public string ReturnCode { get; set; }
        public string ReturnMsg { get; set; }
        public object Data { get; set; }
    }
}
