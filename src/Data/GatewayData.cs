/*
 * These classes are the shapes of the JSON exchanged with the gateway. BaseResponse is the outer
 * envelope, whose data holds a reply, and the P_ classes are request bodies. The four POS command
 * requests share P_POSPAY's fields by inheritance. Their replies share ret_flag and ret_msg from
 * DataBaseResponse.
 */
namespace ZalvaNix.Data
{
    /// <summary>
    /// 网关返回：token 与事件接口读 returncode，其余接口读 return_code
    /// </summary>
    public class BaseResponse
    {
        public string returncode { get; set; }
        public string return_code { get; set; }
        public string return_msg { get; set; }
        public object data { get; set; }
    }

    public class DataBaseResponse
    {
        public string ret_flag { get; set; }
        public string ret_msg { get; set; }
    }

    public class R_POSPAY : DataBaseResponse { }
    public class R_PAYCERTIFY : DataBaseResponse { }
    public class R_FINISHCERTIFY : DataBaseResponse { }
    public class R_RETURNCERTIFY : DataBaseResponse { }

    public class P_GetAccessToken
    {
        public string password { get; set; }
        public string code { get; set; }
    }

    public class R_GetAccessToken
    {
        public string token { get; set; }
        public string ent_id { get; set; }
        /// <summary>
        /// 有效秒数
        /// </summary>
        public int expires { get; set; }
    }

    public class P_VIPCERTIFY
    {
        public string consumers_cardno { get; set; }
        public string certify_type { get; set; }
    }

    /// <summary>
    /// 闸道指令：command_id、keyt、channel_code 由参数设置，shop_id、terminal_id 为空时取门店与收款台
    /// </summary>
    public class P_POSPAY
    {
        public string command_id { get; set; }
        public string keyt { get; set; }
        public string channel_code { get; set; }
        public string shop_id { get; set; }
        public string terminal_id { get; set; }
    }

    public class P_PAYCERTIFY : P_POSPAY { }
    public class P_FINISHCERTIFY : P_POSPAY { }
    public class P_RETURNCERTIFY : P_POSPAY { }
}
