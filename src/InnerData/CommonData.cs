/*
 * Holds the trade-type strings used in requests and maps each ChannelType value to the channel
 * code string sent outward, through a static lookup with no state.
 */
using Newtonsoft.Json;

namespace ZalvaNix.InnerData
{
    public class CommonData
    {
        public const string TRADETYPE_SALE = "SALE";
        public const string TRADETYPE_QUERY = "SALEQUERY";
        public const string TRADETYPE_REFUND = "REFUND";
        public const string TRADETYPE_REFUNDQUERY = "REFUNDQUERY";

        /// <summary>
        /// 根据渠道号取渠道编码
        /// </summary>
        /// <param name="channelType"></param>
        /// <returns></returns>
        public static string GetChannelType(ChannelType channelType)
        {
            // A ChannelType value without a case falls to default and yields an empty string, not
            // an exception, so callers must check for empty.
            switch (channelType)
            {
                case ChannelType.CT_BANK:
                    return "BANK";
                case ChannelType.CT_WX:
                    return "WECHAT";
                case ChannelType.CT_ZFB:
                    return "ALIPAY";
                case ChannelType.CT_YLEWM:
                    return "YLEWM";
                case ChannelType.CT_OTHERS:
                    return "OTHER";
                default:
                    return "";
            }
        }

    }
}
