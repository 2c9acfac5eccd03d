/*
 * Declares the payment channels, each tagged with a Description text, and four trade outcome
 * states. All values are explicit, starting at 1 for channels and at 0 for states.
 */
using System.ComponentModel;

namespace ZalvaNix.InnerData
{
    /// <summary>
    /// 交易类型
    /// </summary>
    public enum ChannelType
    {
        [Description("WECHAT")]
        CT_WX = 1,
        [Description("ALIPAY")]
        CT_ZFB = 2,
        [Description("YLEWM")]

        CT_YLEWM = 3,
        [Description("BANK")]
        CT_BANK = 4,
        [Description("OTHER")]
        CT_OTHERS = 5
    }


    /// <summary>
    /// 交易状态
    /// </summary>
    public enum TradeStatus
    {
        TS_FAILED = 0,
        TS_SUCCESS = 1,
        TS_NEEDQUERY = 2,
        TS_UNKNOWN = 3
    }
}
