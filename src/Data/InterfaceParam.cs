/*
 * Holds the parameters for one gateway call. They are filled either from interface_param (channel,
 * store in FDBH, terminal in SKTNO) or from access_token (secret, token URL, cached token in Val5
 * and ent_id in Val7).
 */
namespace ZalvaNix.Data
{
    /// <summary>
    /// 接口参数：FDBH 门店，SKTNO 收款台，Val5 缓存的 token，Val7 缓存的 ent_id
    /// </summary>
    public class InterfaceParam
    {
        public string Appkey { get; set; }
        public string Appsecret { get; set; }
        public string Url { get; set; }
        public string ChannelCode { get; set; }
        public string FDBH { get; set; }
        public string SKTNO { get; set; }
        public string Val5 { get; set; }
        public string Val7 { get; set; }
    }
}
