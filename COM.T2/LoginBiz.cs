/*
 * Sends login check-code queries and IPO goods queries over the T2 connection held by UcfContext.
 * GetLoginCheckCode posts the request and leaves the answer to the caller's callback, while
 * SynGetLoginCheckCode waits for the reply and returns its check_code value. SyncGetIPOInfo
 * queries goods info for a trade account and rebuilds GlobalData.IPOPrice, mapping each goods_code
 * to its issue_price_t.
 */
using COM.Model;
using HSUCF.Communication;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace COM.T2
{
    public class LoginBiz
    {
        /// <summary>
        /// 获取登录验证码
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="callback">回调</param>
        public static bool GetLoginCheckCode(string token, OnReceivedDataTableDelegate callback)
        {
            // An empty token returns false without sending anything; a null token is not equal to
            // "" and is still sent.
            if (token != "")
            {
                try
                {
                    List<string> casPara = new List<string> { "token" };
                    List<object> casValue = new List<object> { token };
                    T2Exception t2Exception = null;
                    T2Operate.AsyncSendT2(314322, "获取登录验证码", casPara, casValue, callback, ref t2Exception, null);
                    // True only means the request was handed off without an error being set; the
                    // data arrives later through callback.
                    if (t2Exception == null)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// 查询IPO
        /// </summary>
        public static bool SyncGetIPOInfo(string tradeAccount, string code, string goosMode = "")
        {
            bool result = true;
            // Without a live T2 connection nothing is queried and false is returned.
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage recMsg = null;
                List<string> authParameter = new List<string>
                        { "trade_user_id", "trade_account", "goods_code", "goods_mode"};
                // goods_mode falls back to "10" when goosMode is null or empty.
                List<object> authValue = new List<object>
                       { GlobalData.UserId, tradeAccount, code, string.IsNullOrEmpty(goosMode) ? "10" : goosMode };
                int cmdId = 305681;
                T2Helper.AddCMDInfo(cmdId, "委托商品信息查询", authParameter, authValue);
                try
                {
                    recMsg = UcfContext.T2.GetT2Esbmsg(cmdId);
                    recMsg.SystemNo = 2;
                    DataTable dataTable = null;
                    string t2Log = TradeHelper.GetTradeInfoStr(cmdId, "QueryInfo", authParameter, authValue);
                    UcfContext.LogInfo(t2Log);
                    dataTable = UcfContext.T2.GetDataTable(recMsg, authParameter, authValue);
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            string strName = "";
                            decimal decPrice = 0m;
                            // The dictionary is replaced only when rows come back, so an empty
                            // result keeps the previous prices. A repeated goods_code makes Add
                            // throw, which the catch below turns into false, with the map left
                            // partly filled.
                            GlobalData.IPOPrice = new Dictionary<string, decimal>();
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                strName = dataTable.Rows[i]["goods_code"].ToString();
                                decPrice = Convert.ToDecimal(dataTable.Rows[i]["issue_price_t"]);
                                GlobalData.IPOPrice.Add(strName, decPrice);
                            }
                        }
                    }
                }
                catch (T2Exception t2Ex)
                {
                    UcfContext.LogError(t2Ex.ToString());
                    result = false;
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                    result = false;
                }
                finally
                {
                    // Runs on every path of the connected branch, including a failure before
                    // recMsg was obtained, when recMsg is still null.
                    UcfContext.T2.ReleaseT2Esbmsg(recMsg);
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 得到登录验证码
        /// </summary>
        /// <returns>登录验证码</returns>
        public static string SynGetLoginCheckCode(string token)
        {
            // The suffix is added before sending, so this call and GetLoginCheckCode send
            // different token values for the same input.
            token = token + "pcClient";
            List<string> casPara = new List<string> { "token" };
            List<object> casValue = new List<object> { token };
            T2Exception t2Ex = null;
            DataTable returnDt = null;
            string strReturn = "";
            returnDt = T2Operate.SyncSendT2(314322, "获取登录验证码", casPara, casValue, ref t2Ex, ref strReturn, null);
            if (returnDt != null)
            {
                if (returnDt.Rows.Count >= 1)
                    if (returnDt.Columns.Contains("check_code"))
                    {
                        // Only the first row's check_code is used; with no rows or no such column,
                        // the method returns whatever SyncSendT2 left in strReturn, starting from
                        // "".
                        strReturn = returnDt.Rows[0]["check_code"].ToString();
                    }
            }
            return strReturn;

        }
    }
}
