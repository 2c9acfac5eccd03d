/*
 * Turns an inner request into JSON HTTP calls to a remote REST service, returning a success flag
 * with a response object and an error message. General parses the raw request, requires a
 * TradeType and hands it to Func_Proc. Func_Proc resolves connection parameters, fetches a token,
 * MD5-signs the body, posts it and unwraps the reply into an R_Innner_Resp. Each certification and
 * payment method converts Data into a typed body and resolves parameters from the database or the
 * request. It then posts to the proxy path itself or calls the matching PosBussiness method. All
 * methods are static and share no state.
 */
using System;
using System.Text;
using CommonService.Database;
using CommonService.PubData;
using CommonService.Utils.Common;
using ZalvaNix.Data;

namespace ZalvaNix.Proc
{
    public class PosProc
    {

        /// <summary>
        /// 
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="msginfo"></param>
        /// <returns></returns>
        public static bool General( object reqObj, out object resObj,out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            InnerData.P_Innner_Request parm = null;
            try
            {
               // reqObj must carry JSON text. A null reqObj or text that fails to parse is caught
               // below and reported as an input conversion error through E2001.
               parm = JsonHelper.FromJson<InnerData.P_Innner_Request>(reqObj.ToString());
            }
            catch (Exception ex)
            {
               
                msgInfo = ErrorMsg.E2001("入参转化失败！");
                return false;
            }

            // TradeType is required because Func_Proc sends it as the method query parameter of
            // the remote URL.
            if (parm == null || string.IsNullOrEmpty(parm.TradeType))
            {
                msgInfo = ErrorMsg.E2001("接口操作类型错误！");
                return false;
            }

            // The result flag, response object and MsgInfo all come from Func_Proc unchanged.
            return Func_Proc(parm, out resObj , out msgInfo);

        }


        /// <summary>
        /// Runs one signed call: resolve parameters, fetch a token for the app key, sign, build the
        /// URL, post reqObj.Data as JSON and unwrap the reply. On success resObj is an
        /// R_Innner_Resp with ReturnCode "0" and the remote data. On any failure the finally block
        /// fills it with ReturnCode "-1".
        /// </summary>
        public static bool Func_Proc(InnerData.P_Innner_Request reqObj, out object resObj,out MsgInfo msgInfo)
        {
            resObj = null;
            string msg = null;
            // This flag is set to true only just before the successful return. The finally block
            // reads it to decide whether to build the failure response, so every early return
            // counts as a failure.
            bool isSuccess = false;    //是否调用成功标志

            msgInfo = null;
            InnerData.R_Innner_Resp respdata = new InnerData.R_Innner_Resp();
            try
            {
                InterfaceParam param =null;
                // Only Url decides the source here. When Url is given, AppKey and Appsecret are
                // taken from the request even if empty, whereas the other Func_ methods also use
                // the database when AppKey is missing.
                if (string.IsNullOrEmpty( reqObj.Url)) //若未传url则取数据库参数
                {
                    // The lookup is keyed by interface id, store id and Sktno. On failure msg
                    // holds the reason, and the finally block rebuilds the same E2001 message from
                    // it.
                    if (!DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg))
                    {
                        msgInfo = ErrorMsg.E2001(msg);
                        return false;
                    }
                }
                else  //若传url,sktno,appkey，则使用外部参数
                {
                    param = new InterfaceParam();
                    param.Appkey = reqObj.AppKey;
                    param.Appsecret = reqObj.Appsecret;
                    param.Url = reqObj.Url;
                    param.ChannelCode = reqObj.ChannelCode;

                    // A missing or empty channel code from the caller is replaced with a fixed
                    // default, so later steps always have one.
                    if (string.IsNullOrEmpty(param.ChannelCode))
                    {
                        param.ChannelCode = "24";
                    }

                }
                               
  


                #region 取token
                string errorinfo = "";
                // The token is requested with the app key alone. Both the token and the ent_id
                // from this reply go into the signature and the URL below.
                Data.R_GetAccessToken resAccessToken = Bussiness.PosBussiness.GetAccessToken(param.Appkey, out errorinfo);

                // A missing reply or an empty token ends the call, and errorinfo from the token
                // request is appended so the caller sees the cause.
                if (resAccessToken == null || string.IsNullOrEmpty(resAccessToken.token))
                {
                    msg = "token获取异常!" + errorinfo;                    
                    return false;
                }
                #endregion              

                #region 组织签名                
                // The signing text is key=secret, then the JSON body and the token. For example,
                // app key k, secret s, Data {"a":1} and token t give k=s&body={"a":1}&token=t,
                // which is MD5-signed as UTF-8. The posted body below uses the same
                // JsonHelper.ToJson(reqObj.Data) call, so the signed text and the sent body come
                // from the same serialization.
                string reqcontent = param.Appkey + "=" + param.Appsecret+ "&body="+ JsonHelper.ToJson(reqObj.Data) + "&token=" + resAccessToken.token ;
                // The secret is masked as *** before logging. The empty check is needed because
                // String.Replace throws when the search string is empty.
                CommonService.LogHelper.InfoInterface("签名前 ", string.IsNullOrEmpty(param.Appsecret) ? reqcontent : reqcontent.Replace(param.Appsecret, "***"));
                string  sign= CommonService.Utils.Crypto.EncryptUtils.SignMd5( System.Text.Encoding.UTF8, reqcontent);                
                CommonService.LogHelper.InfoInterface("签名后 ", sign);
               
                #endregion

                #region 组织url
                // The base Url gets the event path plus method (the TradeType), ent_id, token,
                // app_key and sign as query parameters, all joined by plain string concatenation.
                string url = param.Url + "/omp-event-webin/rest?method=" + reqObj.TradeType + "&ent_id=" + resAccessToken.ent_id;
                url = url + "&token=" + resAccessToken.token + "&app_key=" + param.Appkey + "&sign=" + sign;
                #endregion


                string resContent = "";
                // A false return means the post itself failed, and resContent is read only after a
                // successful post.
                if (!Bussiness.PosBussiness.PostTrans_Json(url, JsonHelper.ToJson(reqObj.Data), ref resContent))
                {
                    msg = "调用失败!";
                    return false;
                }


                //解析
                Data.BaseResponse jsonResult = JsonHelper.FromJson<Data.BaseResponse>(resContent);
               
                // returncode is compared as a string, and anything other than "0" is a remote
                // error whose data text becomes the message. A reply that cannot be read as an
                // object raises an exception, which the catch below turns into an interface
                // exception message.
                if (jsonResult.returncode != "0")
                {
                    msg = jsonResult.data.ToString();
                    return false;
                }
                respdata.ReturnCode = "0";
                respdata.ReturnMsg = "成功";
                respdata.Data = jsonResult.data;

                resObj = respdata;
                isSuccess = true;
                return true;

            }
            catch (Exception ex)
            {
                // Any exception in the try block, including one from reading the reply, becomes a
                // failure with the exception text appended to msg.
                msg = "接口异常!" + ex.Message;
                return false;
            }
            finally
            {
                // Out parameters write through to the caller, so assigning them here replaces
                // whatever the try block left. Every failed path, including the early returns,
                // therefore hands back an R_Innner_Resp with ReturnCode "-1" and an E2001 MsgInfo
                // built from msg.
                if (!isSuccess)
                {
                    respdata.ReturnCode = "-1";
                    respdata.ReturnMsg = msg;
                    respdata.Data = null;
                    msgInfo = ErrorMsg.E2001(msg);
                    resObj = respdata;
                }
            }
        }
        /// <summary>
        /// Member certification call. Data is turned into P_VIPCERTIFY and must have a card number
        /// and a certify type. It is then posted to the local proxy path with ent_id fixed at 0 and
        /// no token or sign. On success resObj is the JSON text of the reply's data block, not an
        /// R_Innner_Resp.
        /// </summary>
        public static bool Func_VIPCERTIFY(InnerData.P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;

            Data.P_VIPCERTIFY body = new P_VIPCERTIFY();
            try
            {
                // Serializing reqObj.Data and reading it back converts whatever object the request
                // carries into the typed body. If the shapes do not match, an exception is thrown
                // and reported as an input conversion error.
                body = JsonHelper.FromJson<Data.P_VIPCERTIFY>(JsonHelper.ToJson(reqObj.Data));                
            }
            catch (Exception ex)
            {

                msg = "入参转化失败！";
                return false;
            }

            if (body == null || string.IsNullOrEmpty(body.consumers_cardno) || string.IsNullOrEmpty(body.certify_type))
            {
                msg = "会员卡号或类型无效";
                return false;
            }
            
            bool isSuccess = true;

            #region 取参数 
            InterfaceParam param = null;
            // Database parameters are used when either Url or AppKey is missing. The request
            // supplies them only when both are present.
            if (string.IsNullOrEmpty(reqObj.Url)|| string.IsNullOrEmpty(reqObj.AppKey))
            {
                // isSuccess starts as true and is overwritten only here. On the other branch it
                // stays true and becomes the final return value.
                isSuccess = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);

                if (!isSuccess)
                {

                    return false;
                }
            }
            else
            {
                param = new InterfaceParam();
                param.Appkey = reqObj.AppKey;
                param.Appsecret = reqObj.Appsecret;
                param.Url = reqObj.Url;
                param.ChannelCode = reqObj.ChannelCode;

                if (string.IsNullOrEmpty(param.ChannelCode))
                {
                    param.ChannelCode = "24";
                }
               
            }

           
            #endregion


            #region 调用接口
            try
            {
                string resContent = "";
                string url = param.Url + "/omp-localproxy-webin/rest?method=" + reqObj.TradeType+"&ent_id=0";
              

                if (!Bussiness.PosBussiness.PostTrans_Json(url, JsonHelper.ToJson(body), ref resContent))
                {
                    msg = "调用失败!";
                    return false;
                }


                //解析
                Data.BaseResponse jsonResult = JsonHelper.FromJson<Data.BaseResponse>(resContent);
                // There are two levels of status: return_code on the envelope, then ret_flag
                // inside data, and both must be "0". This path reads return_code and return_msg,
                // while Func_Proc reads returncode.
                if (jsonResult.return_code != "0")
                {
                    msg = jsonResult.return_msg;
                    return false;
                }

                string strData = JsonHelper.ToJson(jsonResult.data);


                // data is serialized again and parsed as DataBaseResponse only to read ret_flag
                // and ret_msg. The caller still receives strData, the full JSON of data.
                Data.DataBaseResponse dataResult = JsonHelper.FromJson<Data.DataBaseResponse>(JsonHelper.ToJson(jsonResult.data));
                if (dataResult.ret_flag != "0")
                {
                    msg = dataResult.ret_msg;
                    return false;
                }
                resObj = strData;
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            #endregion


            return isSuccess;
        }
        /// <summary>
        /// Payment call. The typed P_POSPAY body and the resolved parameters go to
        /// PosBussiness.Proc_POSPAY, and its bool and string result are passed back as the return
        /// value and resObj.
        /// </summary>
        public static bool Func_POSPAY(InnerData.P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;

            Data.P_POSPAY body = new P_POSPAY();
            try
            {
                // Unlike the other body conversions in this class, both JsonHelper calls here get
                // an extra true argument.
                body = JsonHelper.FromJson<Data.P_POSPAY>(JsonHelper.ToJson(reqObj.Data, true), true);
            }
            catch (Exception ex)
            {

                msg = "入参转化失败！";
                return false;
            }

            if (body==null)
            {
                msg = "入参无效";
                return false;
            }

            #region 取参数 
            InterfaceParam param = null;
            // Parameters are resolved as in Func_VIPCERTIFY: from the database unless both Url and
            // AppKey are supplied.
            if (string.IsNullOrEmpty(reqObj.Url) || string.IsNullOrEmpty(reqObj.AppKey))
            {
                if (!DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg))
                {
                    return false;
                }
            }
            else
            {
                param = new InterfaceParam();
                param.Appkey = reqObj.AppKey;
                param.Appsecret = reqObj.Appsecret;
                param.Url = reqObj.Url;
                param.ChannelCode = reqObj.ChannelCode;

                if (string.IsNullOrEmpty(param.ChannelCode))
                {
                    param.ChannelCode = "24";
                }
            }
            #endregion



            //调用
            string resObj1 = "";
            bool isSuccess = Bussiness.PosBussiness.Proc_POSPAY(param, body, out resObj1, out msg);

            InnerData.R_Innner_Resp respdata = new InnerData.R_Innner_Resp();
            // Success needs both a true result and a non-null string. Otherwise ReturnCode is
            // "-1", and ReturnMsg falls back to a generic error text when msg is null.
            if (isSuccess && resObj1 != null)
            {
                respdata.ReturnCode = "0";
                respdata.ReturnMsg = "成功";
                respdata.Data = resObj1;
            }
            else
            {
                respdata.ReturnCode = "-1";
                if (msg != null)
                {
                    respdata.ReturnMsg = msg;
                }
                else
                {
                    respdata.ReturnMsg = "错误";
                }
            }

            // The caller gets the business layer's string and flag directly, and msg is whatever
            // that layer set.
            resObj = resObj1;
            return isSuccess;
            
        }


        /// <summary>
        /// Follows the same steps as Func_POSPAY, using a P_PAYCERTIFY body and
        /// PosBussiness.Proc_PAYCERTIFY. Only a null body is rejected here, and no field of it is
        /// checked.
        /// </summary>
        public static bool Func_PAYCERTIFY(InnerData.P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;

            Data.P_PAYCERTIFY body = new P_PAYCERTIFY();
            try
            {
                body = JsonHelper.FromJson<Data.P_PAYCERTIFY>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception ex)
            {

                msg = "入参转化失败！";
                return false;
            }

            if (body == null)
            {
                msg = "入参无效";
                return false;
            }

            #region 取参数 
            InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url) || string.IsNullOrEmpty(reqObj.AppKey))
            {
                if (!DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg))
                {
                    return false;
                }
            }
            else
            {
                param = new InterfaceParam();
                param.Appkey = reqObj.AppKey;
                param.Appsecret = reqObj.Appsecret;
                param.Url = reqObj.Url;
                param.ChannelCode = reqObj.ChannelCode;

                if (string.IsNullOrEmpty(param.ChannelCode))
                {
                    param.ChannelCode = "24";
                }
            }
            #endregion



            //调用
            string resObj1 = "";
            bool isSuccess = Bussiness.PosBussiness.Proc_PAYCERTIFY(param, body, out resObj1, out msg);

            InnerData.R_Innner_Resp respdata = new InnerData.R_Innner_Resp();
            if (isSuccess && resObj1 != null)
            {
                respdata.ReturnCode = "0";
                respdata.ReturnMsg = "成功";
                respdata.Data = resObj1;
            }
            else
            {
                respdata.ReturnCode = "-1";
                if (msg != null)
                {
                    respdata.ReturnMsg = msg;
                }
                else
                {
                    respdata.ReturnMsg = "错误";
                }
            }

            resObj = resObj1;
            return isSuccess;

        }

        /// <summary>
        /// Follows the same flow as Func_PAYCERTIFY, using P_FINISHCERTIFY and
        /// PosBussiness.Proc_FINISHCERTIFY, with parameters from the database unless both Url and
        /// AppKey are given.
        /// </summary>
        public static bool Func_FINISHCERTIFY(InnerData.P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;

            Data.P_FINISHCERTIFY body = new P_FINISHCERTIFY();
            try
            {
                body = JsonHelper.FromJson<Data.P_FINISHCERTIFY>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception ex)
            {

                msg = "入参转化失败！";
                return false;
            }

            if (body == null)
            {
                msg = "入参无效";
                return false;
            }

            #region 取参数 
            InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url) || string.IsNullOrEmpty(reqObj.AppKey))
            {
                if (!DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg))
                {
                    return false;
                }
            }
            else
            {
                param = new InterfaceParam();
                param.Appkey = reqObj.AppKey;
                param.Appsecret = reqObj.Appsecret;
                param.Url = reqObj.Url;
                param.ChannelCode = reqObj.ChannelCode;
                if (string.IsNullOrEmpty(param.ChannelCode))
                {
                    param.ChannelCode = "24";
                }
            }
            #endregion



            //调用
            string resObj1 = "";
            bool isSuccess = Bussiness.PosBussiness.Proc_FINISHCERTIFY(param, body, out resObj1, out msg);

            InnerData.R_Innner_Resp respdata = new InnerData.R_Innner_Resp();
            if (isSuccess && resObj1 != null)
            {
                respdata.ReturnCode = "0";
                respdata.ReturnMsg = "成功";
                respdata.Data = resObj1;
            }
            else
            {
                respdata.ReturnCode = "-1";
                if (msg != null)
                {
                    respdata.ReturnMsg = msg;
                }
                else
                {
                    respdata.ReturnMsg = "错误";
                }
            }

            resObj = resObj1;
            return isSuccess;

        }

        /// <summary>
        /// Follows the same flow, using P_RETURNCERTIFY and PosBussiness.Proc_RETURNCERTIFY. A
        /// failed conversion or a null body stops the call before any parameter lookup.
        /// </summary>
        public static bool Func_RETURNCERTIFY(InnerData.P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;

            Data.P_RETURNCERTIFY body = new P_RETURNCERTIFY();
            try
            {
                body = JsonHelper.FromJson<Data.P_RETURNCERTIFY>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception ex)
            {

                msg = "入参转化失败！";
                return false;
            }

            if (body == null)
            {
                msg = "入参无效";
                return false;
            }

            #region 取参数 
            InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url) || string.IsNullOrEmpty(reqObj.AppKey))
            {
                if (!DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg))
                {
                    return false;
                }
            }
            else
            {
                param = new InterfaceParam();
                param.Appkey = reqObj.AppKey;
                param.Appsecret = reqObj.Appsecret;
                param.Url = reqObj.Url;
                param.ChannelCode = reqObj.ChannelCode;
                if (string.IsNullOrEmpty(param.ChannelCode))
                {
                    param.ChannelCode = "24";
                }
            }
            #endregion



            //调用
            string resObj1 = "";
            bool isSuccess = Bussiness.PosBussiness.Proc_RETURNCERTIFY(param, body, out resObj1, out msg);

            InnerData.R_Innner_Resp respdata = new InnerData.R_Innner_Resp();
            if (isSuccess && resObj1 != null)
            {
                respdata.ReturnCode = "0";
                respdata.ReturnMsg = "成功";
                respdata.Data = resObj1;                    
            }
            else
            {
                respdata.ReturnCode = "-1";
                if (msg != null)
                {
                    respdata.ReturnMsg = msg;
                }
                else
                {
                    respdata.ReturnMsg = "错误";
                }
            }

            resObj = resObj1;
            return isSuccess;

        }

    }
}
