/*
 * Posts JSON or form data to remote HTTP endpoints and wraps each gateway command in one call.
 * Token lookups first read stored parameters through PosDBProc. They return a cached token when
 * one is stored; otherwise they post the credentials and save the token that comes back. Most
 * Proc_ methods fill command fields into the request and post it through the retrying WebRequest
 * overload of PostTrans_Json. A reply is accepted only when the outer return_code and the inner
 * ret_flag are both "0", and the inner data is then handed back re-serialized as JSON. Failures
 * inside the try blocks come back as false plus a message.
 */
using CommonService.Utils.Common;
using ZalvaNix.Data;
using ZalvaNix.DBProc;
using ZalvaNix.InnerData;
using RestSharp;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ZalvaNix.Bussiness
{
    /// <summary>
    /// Stateless: every member is static, and the only thing they share is the process-wide
    /// ServicePointManager settings that the WebRequest overload writes.
    /// </summary>
    public class PosBussiness
    {
        /// <summary>
        /// Certificate callback installed for https posts: a certificate passes only when the
        /// platform reported no SSL policy errors, so it keeps the platform's own verdict.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// RestSharp overload that adds the X-AuthorizationToken header only when a token is given.
        /// The HTTP status is never checked, so any reply with a nonempty body, an error page
        /// included, returns true and callers must inspect the body.
        /// </summary>
        public static bool PostTrans_Json(string url, string data, ref string response,string accessToken)
        {
            try
            {
                CommonService.LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);

                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                if (!string.IsNullOrEmpty(accessToken))
                {
                    request.AddHeader("X-AuthorizationToken", accessToken);
                }

                request.AddParameter("application/json", data, ParameterType.RequestBody);
                IRestResponse res = client.Execute(request);
                response = res.Content;

                CommonService.LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);

                // An empty body counts as failure even though the call completed; response is then
                // left empty.
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }

                return true;
            }
            catch (WebException e)
            {
                // Only a WebException becomes false plus error text in response; any other
                // exception propagates to the caller.
                response = "访问失败：" + e.Message;
                CommonService.LogHelper.InfoInterface("接口访问异常", $"[{url}]数据:{response}");
                return false;
            }
        }


        /// <summary>
        /// Posts through WebRequest with a 60 second timeout. On a WebException other than a
        /// timeout it sends the same body exactly once more; a timed-out post may have reached the
        /// server, so it is not sent again. On failure, response carries the error text.
        /// </summary>
        public static bool PostTrans_Json(string url, string data, ref string response)
        {
            try
            {
                // Forces TLS 1.2 for the whole process, not just this request, when the WEB_TLS12
                // setting is exactly "Y"; otherwise the current protocol setting is left as it is.
                if (CommonService.Utils.Common.ConfigUtils.GetConfigValue("WEB_TLS12").Equals("Y"))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                CommonService.LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);

                // Encoding once up front keeps ContentLength equal to the bytes written; for
                // Chinese text one character such as 中 takes three UTF-8 bytes, so the string
                // length would be too small.
                byte[] bytes = Encoding.UTF8.GetBytes(data);

                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    // The callback is set on ServicePointManager, so it applies to every later
                    // https request in the process, not only to this one.
                    ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }

                var req = WebRequest.Create(new Uri(url));
                req.Method = "POST";
                req.ContentType = "application/json";
                req.ContentLength = bytes.Length;
                // 60 * 1000 ms = 60 s. A request that runs longer raises a WebException with
                // Status Timeout, which the filter below sends to the last catch.
                req.Timeout = 60 * 1000;

                using (var stream = req.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);

                // GetResponse throws a WebException for HTTP error statuses as well as for
                // connection faults, so a 500 reply also triggers the resend.
                using (var webRes = req.GetResponse())
                    response = new System.IO.StreamReader(webRes.GetResponseStream()).ReadToEnd().Trim();

                CommonService.LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);
                return true;
            }
            catch (WebException first) when (first.Status != WebExceptionStatus.Timeout)
            {
                // Reached only for WebExceptions whose Status is not Timeout. A timeout skips this
                // filter and lands in the final catch, which returns false without resending.
                try
                {
                    CommonService.LogHelper.InfoInterface("接口异常再次发送 ", "[" + url + "]数据:" + data);
                    //连接异常处理再次发送数据（超时不再发送，对方可能已处理）
                    byte[] bytes = Encoding.UTF8.GetBytes(data);

                    if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    {
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                    }

                    // The request is rebuilt from scratch because a WebRequest object cannot be
                    // sent a second time.
                    var req = WebRequest.Create(new Uri(url));
                    req.Method = "POST";
                    req.ContentType = "application/json";
                    req.ContentLength = bytes.Length;
                    req.Timeout = 60 * 1000;

                    using (var stream = req.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);

                    using (var webRes = req.GetResponse())
                        response = new System.IO.StreamReader(webRes.GetResponseStream()).ReadToEnd().Trim();

                    // A success on the second attempt returns true just like a first-try success,
                    // so callers cannot tell that a resend happened.
                    CommonService.LogHelper.InfoInterface("接口异常再次接收 ", "数据:" + response);
                    return true;
                }
                catch (WebException e)
                {
                    // Errors from the second attempt replace the first failure; the first
                    // exception's message is not kept in response.
                    response = "接口网络再次访问异常：" + e.Message;
                    CommonService.LogHelper.InfoInterface(response, "接口网络访问失败");
                    return false;
                }
                catch (Exception ex)
                {
                    response = "接口再次访问异常：" + ex.Message;
                    CommonService.LogHelper.InfoInterface(response, "接口失败");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches the timeout case and any non-web failure of the first attempt, such as
                // new Uri throwing on a malformed url.
                response = "接口访问异常：" + ex.Message;
                CommonService.LogHelper.InfoInterface(response, "接口失败");
                return false;
            }
        }

        /// <summary>
        /// 以Post的方式访问WebServer获取返回值
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static string PostWebRequest(string postUrl, string paramData)
        {
            string retString = String.Empty;
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(paramData);

                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
                webReq.Method = "POST";
                // The body is written as given under a form content type, so paramData must
                // already be URL-encoded key=value text.
                webReq.ContentType = "application/x-www-form-urlencoded";
                webReq.ContentLength = bytes.Length;

                using (var stream = webReq.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);

                using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                {
                    // The reply is always decoded as UTF-8, whatever charset the server declares.
                    using (StreamReader sr = new StreamReader(webRes.GetResponseStream(), Encoding.UTF8))
                    {
                        //返回值
                        retString = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is returned in place of a body, so the return value alone
                // does not tell a failure from a reply.
                return ex.Message;
            }
            return retString;
        }


        #region 加密解密处理


        /// <summary>
        /// RSA加密
        /// 加密后的字符串会有"+","/"字符,需要URL编码传输
        /// </summary>
        /// <param name="strText">待加密字符</param>
        /// <returns></returns>
        public static string RSAEncrypt(string strPublicKeyPath, string strText)
        {
            string keyContent = System.IO.File.ReadAllText(strPublicKeyPath);
            // The file must hold only the Base64 modulus. The literal backslash-r-backslash-n
            // character sequences, not real line breaks, are removed before the text is wrapped in
            // the XML key format with a fixed exponent.
            keyContent = "<RSAKeyValue><Modulus>" + keyContent.Replace("\\r\\n", "") + "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

            System.Security.Cryptography.RSACryptoServiceProvider oRSA = new System.Security.Cryptography.RSACryptoServiceProvider();
            oRSA.FromXmlString(keyContent);

            System.Text.Encoding oEncoding = System.Text.Encoding.UTF8;
            // false selects PKCS#1 v1.5 padding, which limits the UTF-8 input to the key size in
            // bytes minus 11. With a 1024-bit key that is 128 - 11 = 117 bytes; longer text throws
            // a CryptographicException.
            byte[] encryptedBytes = oRSA.Encrypt(oEncoding.GetBytes(strText), false);
            return Convert.ToBase64String(encryptedBytes);
        }
        #endregion



        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, rounded to a whole number; for example,
            // 1.5 seconds after the epoch gives "1500".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }


        /// <summary>
        /// 获取AccessToken
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static string GetAccessToken_Server(string appkey, out string _msg)
        {
            // Returns "" on every failure path. _msg carries the reason, except when the data
            // block does not parse, where it keeps whatever the lookup wrote.
            string accessToken = "";
            _msg = "";
            //用户名密码APPCODE
            InterfaceParam interfaceParam;
            // Reads the stored parameters for appkey; if the lookup fails, "" is returned with the
            // lookup's message.
            if (!PosDBProc.GetTokenForDB(appkey, out interfaceParam, out _msg))
            {
                return accessToken;
            }
            // A nonempty Val5 is taken as a cached token and returned without any network call; no
            // expiry is checked here.
            if (!string.IsNullOrEmpty(interfaceParam.Val5))
            {
                return interfaceParam.Val5;
            }
            // The stored Appsecret and Appkey go out as password and code.
            P_GetAccessToken req = new P_GetAccessToken()
            {
                password = interfaceParam.Appsecret,
                code = interfaceParam.Appkey
            };
            string data = JsonHelper.ToJson(req);
            string response = string.Empty;
            //发起访问
            string urlStr = interfaceParam.Url;
            // Three arguments select the WebRequest overload, so a non-timeout network error
            // causes one resend of the credentials.
            if (PostTrans_Json(urlStr, data, ref response))
            {
                BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                if (baseRes == null)
                {
                    _msg = "返回参数为空！";
                    return accessToken;
                }
                // This check reads returncode, while the Proc_ methods read return_code.
                if (baseRes.returncode != "0")
                {
                    _msg = baseRes.return_msg;
                    return accessToken;
                }

                // The data member is round-tripped through JSON so that it can be read as
                // R_GetAccessToken.
                R_GetAccessToken result = JsonHelper.FromJson<R_GetAccessToken>(JsonHelper.ToJson(baseRes.data));
                if (result == null)
                {
                    return accessToken;
                }
                accessToken = result.token;
                // Saves the new token with its expiry and an empty ent_id. The save result only
                // affects _msg; the token is returned either way.
                PosDBProc.SaveTokenForDB(appkey, result.token, result.expires, "", out _msg);
            }
            else
            {
                // On transport failure, response holds the error text built by PostTrans_Json.
                _msg = response;
            }
            return accessToken;
        }

        /// <summary>
        /// Same flow as GetAccessToken_Server, but returns token and ent_id together and null on
        /// any failure. The cached path reads ent_id from Val7, and the fresh path saves the
        /// returned ent_id along with the token.
        /// </summary>
        public static R_GetAccessToken GetAccessToken(string appkey, out string _msg)
        {
            R_GetAccessToken accessToken = null;
            _msg = "";
            //用户名密码APPCODE
            InterfaceParam interfaceParam;
            if (!PosDBProc.GetTokenForDB(appkey, out interfaceParam, out _msg))
            {
                return accessToken;
            }
            if (!string.IsNullOrEmpty(interfaceParam.Val5))
            {
                accessToken = new R_GetAccessToken();
                accessToken.token = interfaceParam.Val5;
                accessToken.ent_id = interfaceParam.Val7;
                return accessToken;
            }
            P_GetAccessToken req = new P_GetAccessToken()
            {
                password = interfaceParam.Appsecret,
                code = interfaceParam.Appkey
            };
            string data = JsonHelper.ToJson(req);
            string response = string.Empty;
            //发起访问
            string urlStr = interfaceParam.Url;
            if (PostTrans_Json(urlStr, data, ref response))
            {
                BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                if (baseRes == null)
                {
                    _msg = "返回参数为空！";
                    return accessToken;
                }
                if (baseRes.returncode != "0")
                {
                    _msg = baseRes.return_msg;
                    return accessToken;
                }

                R_GetAccessToken result = JsonHelper.FromJson<R_GetAccessToken>(JsonHelper.ToJson(baseRes.data));
                if (result == null)
                {
                    return accessToken;
                }
                accessToken = new R_GetAccessToken();
                accessToken.token = result.token;
                accessToken.ent_id = result.ent_id;
                PosDBProc.SaveTokenForDB(appkey, result.token, result.expires, result.ent_id, out _msg);
            }
            else
            {
                _msg = response;
            }
            return accessToken;
        }
        /// <summary>
        /// 会员认证
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Proc_VIPCERTIFY(InterfaceParam interfaceParam, P_VIPCERTIFY req, out string res, out string msg)
        {
            msg = null;
            res = "";
            try
            {
                string response = "";
                string urlStr = interfaceParam.Url;

                // The request is posted unchanged, so its command and key fields must already be
                // set by the caller.
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    // If the reply does not parse and baseRes comes back null, the member access
                    // below throws into the catch, giving "接口异常!" plus the exception message.
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    // Success needs return_code "0" at the outer level and ret_flag "0" inside
                    // data; either failure returns false with that level's message.
                    DataBaseResponse dataRes = JsonHelper.FromJson<DataBaseResponse>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回

                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    // The transport error text in response is dropped here and appears only in the
                    // log written by PostTrans_Json.
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// POSSCAN交易流程
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Proc_POSPAY(InterfaceParam interfaceParam, P_POSPAY req, out string res, out string msg)
        {
            msg = null;
            res = "";
            // The caller's req object is changed in place. command_id, keyt and channel_code are
            // always overwritten, while shop_id and terminal_id fall back to the configured FDBH
            // and SKTNO only when empty.
            req.command_id = "POSPAY";
            req.keyt = interfaceParam.Appkey;//设置appkey
            req.channel_code = interfaceParam.ChannelCode;//设置渠道代码
            // These assignments run before the try, so an exception here reaches the caller
            // instead of becoming false plus msg.
            if (string.IsNullOrEmpty(req.shop_id))//默认商户号
            {
                req.shop_id = interfaceParam.FDBH;
            }
            if (string.IsNullOrEmpty(req.terminal_id))//默认设备号
            {
                req.terminal_id = interfaceParam.SKTNO;
            }

            try
            {
                string urlStr = interfaceParam.Url;
                string response = "";
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    // The data block is read as R_POSPAY only to check ret_flag; res still carries
                    // the whole data block as JSON.
                    R_POSPAY dataRes = JsonHelper.FromJson<R_POSPAY>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回

                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Posts any request object without filling command fields, but checks the reply the same
        /// way as Proc_POSPAY, reading data as R_POSPAY.
        /// </summary>
        public static bool Proc_POSPAY_New(InterfaceParam interfaceParam, object req, out string res, out string msg)
        {
            msg = null;
            res = "";
            try
            {
                string urlStr = interfaceParam.Url;
                string response = "";
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    R_POSPAY dataRes = JsonHelper.FromJson<R_POSPAY>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回

                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 扫码预下单
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Proc_PAYCERTIFY(InterfaceParam interfaceParam, P_PAYCERTIFY req, out string res, out string msg)
        {
            msg = null;
            res = "";
            // Fills fields the same way as Proc_POSPAY, with the command PAYCERTIFY; the reply's
            // data is checked through R_PAYCERTIFY.
            req.command_id = "PAYCERTIFY";
            req.keyt = interfaceParam.Appkey;//设置appkey
            req.channel_code = interfaceParam.ChannelCode;//设置渠道代码
            if (string.IsNullOrEmpty(req.shop_id))//默认商户号
            {
                req.shop_id = interfaceParam.FDBH;
            }
            if (string.IsNullOrEmpty(req.terminal_id))//默认设备号
            {
                req.terminal_id = interfaceParam.SKTNO;
            }
            try
            {
                string urlStr = interfaceParam.Url;
                string response = "";
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    R_PAYCERTIFY dataRes = JsonHelper.FromJson<R_PAYCERTIFY>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回

                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// 将消费者确认交易状态，并兼CRM会员信息上送闸道系统， 作为日后教育训练会员消费计点之数据依据_西安市电子发票要求会员消费
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Proc_FINISHCERTIFY(InterfaceParam interfaceParam, P_FINISHCERTIFY req, out string res, out string msg)
        {
            msg = null;
            res = "";
            // Fills fields the same way as Proc_POSPAY, with the command FINISHCERTIFY; the
            // reply's data is checked through R_FINISHCERTIFY.
            req.command_id = "FINISHCERTIFY";
            req.keyt = interfaceParam.Appkey;//设置appkey
            req.channel_code = interfaceParam.ChannelCode;//设置渠道代码
            if (string.IsNullOrEmpty(req.shop_id))//默认商户号
            {
                req.shop_id = interfaceParam.FDBH;
            }
            if (string.IsNullOrEmpty(req.terminal_id))//默认设备号
            {
                req.terminal_id = interfaceParam.SKTNO;
            }
            try
            {
                string urlStr = interfaceParam.Url;
                string response = "";
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    R_FINISHCERTIFY dataRes = JsonHelper.FromJson<R_FINISHCERTIFY>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回

                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// 退货
        /// </summary>
        /// <param name="interfaceParam"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Proc_RETURNCERTIFY(InterfaceParam interfaceParam, P_RETURNCERTIFY req, out string res, out string msg)
        {
            msg = null;
            res = "";
            // Fills fields the same way as Proc_POSPAY, with the command RETURNCERTIFY; the
            // reply's data is checked through R_RETURNCERTIFY.
            req.command_id = "RETURNCERTIFY";
            req.keyt = interfaceParam.Appkey;//设置appkey
            req.channel_code = interfaceParam.ChannelCode;//设置渠道代码

            if (string.IsNullOrEmpty(req.shop_id))//默认商户号
            {
                req.shop_id = interfaceParam.FDBH;
            }
            if (string.IsNullOrEmpty(req.terminal_id))//默认设备号
            {
                req.terminal_id = interfaceParam.SKTNO;
            }
            try
            {
                string urlStr = interfaceParam.Url;
                string response = "";
                if (PostTrans_Json(urlStr, JsonHelper.ToJson(req), ref response))
                {
                    BaseResponse baseRes = JsonHelper.FromJson<BaseResponse>(response);
                    if (baseRes.return_code != "0")
                    {
                        msg = baseRes.return_msg;
                        return false;
                    }

                    R_RETURNCERTIFY dataRes = JsonHelper.FromJson<R_RETURNCERTIFY>(JsonHelper.ToJson(baseRes.data));
                    if (dataRes.ret_flag != "0")
                    {
                        msg = dataRes.ret_msg;
                        return false;
                    }

                    //正确返回
                    res = JsonHelper.ToJson(baseRes.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }
    }
}
