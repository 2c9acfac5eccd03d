/*
 * Reads and writes two PostgreSQL tables through DbHelper: interface_param, keyed by interface,
 * store and terminal, and access_token, keyed by appkey, which caches a gateway token with its
 * expiry and ent_id. Each method reports failure by returning false with the reason in msg rather
 * than throwing, and both a missing row and a database exception come back that way. On failure,
 * param stays null. GetTokenForDB and SaveTokenForDB together form the token cache: the first
 * reads a token only while it is unexpired, and the second stores a fresh one with its lifetime.
 */
using System;
using System.Data;
using CommonService.Database;
using ZalvaNix.Data;

namespace ZalvaNix.DBProc
{
    /// <summary>
    /// 接口参数与 token 缓存（PostgreSQL，表见 schema.sql）
    /// </summary>
    public class PosDBProc
    {
        /// <summary>
        /// 取接口在门店、收款台的参数
        /// </summary>
        public static bool GetInterfaceParam(string interfaceId, string storeId, string sktno, out InterfaceParam param, out string msg)
        {
            param = null;
            msg = null;
            try
            {
                // DbHelper.Query binds the three values to $1, $2 and $3 in order. If several rows
                // matched, only the first one is read.
                DataTable dt = DbHelper.Query("SELECT appkey, appsecret, url, channel_code, store_id, sktno FROM interface_param WHERE interface_id = $1 AND store_id = $2 AND sktno = $3", interfaceId, storeId, sktno);
                if (dt.Rows.Count == 0)
                {
                    msg = "未找到接口参数！接口:" + interfaceId + " 门店:" + storeId + " 收款台:" + sktno;
                    return false;
                }
                DataRow row = dt.Rows[0];
                param = new InterfaceParam()
                {
                    Appkey = row["appkey"] as string,
                    Appsecret = row["appsecret"] as string,
                    Url = row["url"] as string,
                    ChannelCode = row["channel_code"] as string,
                    FDBH = row["store_id"] as string,
                    SKTNO = row["sktno"] as string
                };
                return true;
            }
            catch (Exception ex)
            {
                msg = "数据库异常!" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 取 appkey 的密码、token 地址，Val5 为未过期的 token，Val7 为 ent_id
        /// </summary>
        public static bool GetTokenForDB(string appkey, out InterfaceParam param, out string msg)
        {
            param = null;
            msg = null;
            try
            {
                // The CASE returns the token only while expire_time is later than now(). An
                // expired token, or a null expire_time, comes back as DBNull, so Val5 becomes
                // null, and that null tells the caller a new token is needed.
                DataTable dt = DbHelper.Query("SELECT appkey, appsecret, url, CASE WHEN expire_time > now() THEN token END AS token, ent_id FROM access_token WHERE appkey = $1", appkey);
                if (dt.Rows.Count == 0)
                {
                    msg = "未找到appkey:" + appkey;
                    return false;
                }
                DataRow row = dt.Rows[0];
                param = new InterfaceParam()
                {
                    Appkey = row["appkey"] as string,
                    Appsecret = row["appsecret"] as string,
                    Url = row["url"] as string,
                    Val5 = row["token"] as string,
                    Val7 = row["ent_id"] as string
                };
                return true;
            }
            catch (Exception ex)
            {
                msg = "数据库异常!" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 保存 token，expires 秒后过期
        /// </summary>
        public static bool SaveTokenForDB(string appkey, string token, int expires, string entId, out string msg)
        {
            msg = null;
            try
            {
                // expire_time is computed in the database, so expires = 7200 gives now() plus two
                // hours. Zero rows updated means the appkey has no row, because this method never
                // inserts one.
                if (DbHelper.Execute("UPDATE access_token SET token = $2, expire_time = now() + $3 * interval '1 second', ent_id = $4 WHERE appkey = $1", appkey, token, expires, entId) == 0)
                {
                    msg = "未找到appkey:" + appkey;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = "数据库异常!" + ex.Message;
                return false;
            }
        }
    }
}
