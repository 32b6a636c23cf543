/*
 * Sends requests over the shared T2 connection in UcfContext and turns the replies into
 * DataTables, flags and GlobalData state. Most request methods follow the same steps. They check
 * UcfContext.T2.Connected, take a message from GetT2Esbmsg and set SystemNo to 2, and build a key
 * list with a value list in the same order. They log the request through TradeHelper and send it
 * either synchronously with GetDataTable or asynchronously with AsyncGetDataTable and a caller's
 * callback. They release the message in a finally block. CheckLogin fills the GlobalData user ids,
 * session, token, root-operator flag, MarketList and MarketDic that later requests read;
 * SwitchTradeAccount then sets GlobalData.MarketId for market-scoped queries. Packed binary
 * columns are unpacked with T2UnPacker, and outgoing id lists are packed with IT2Packer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

using HSUCF.Communication;
using COM.Model;
using HSUCF.WPF.Core;
using System.Configuration;
using System.IO;
using System.Web;
using COM.XmlOperate;
using COM.Interface;

namespace COM.T2
{
    public partial class T2Operate
    {
        #region 获取市场状态
        /// <summary>
        /// Asks for one market's trading status through AsyncSendT2, so the data itself arrives
        /// later in callback. The returned bool only tells whether the request was handed off
        /// without a T2Exception. When the link is down nothing is sent and false is returned.
        /// </summary>
        public static bool GetTradeStatus(string marketId, OnReceivedDataTableDelegate callback)
        {
            bool result = false;

            if (UcfContext.T2.Connected)
            {
                int funcID = 305574;
                try
                {

                    List<string> keys = new List<string>() { "market_id"};
                    List<object> values = new List<object>() { marketId};
                    
                    T2Exception t2ex = null;
                    AsyncSendT2(funcID, "tradeStatus", keys, values, callback, ref t2ex);
                    // t2ex is set only when AsyncSendT2 catches a T2Exception. Any other exception
                    // is logged inside AsyncSendT2 and leaves t2ex null, so it still yields true
                    // here.
                    result = t2ex == null;
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());

                    result = false;
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());

                    result = false;
                }
                finally
                {

                }
            }

            return result;
        }
        #endregion

        #region  配置信息初始化
        /// <summary>
        /// Copies the successful login reply row into GlobalData. It reads GlobalData.RootOperator
        /// to decide which columns hold the root and trade accounts, so CheckLogin must set that
        /// flag before calling it. A column missing from the row makes the DataRow indexer throw,
        /// and the throw propagates to CheckLogin's catch blocks.
        /// </summary>
        private static void SaveAccountInfo(string account,string  pwd , DataRow row)
        {
            GlobalData.UserId = row["user_id"].ToString();

            GlobalData.holderName = GlobalData.UserId;

            
            GlobalData.RootUserId = row["root_user_id"].ToString();

            // SecretPwd holds the login_pwd column returned by the server, not the pwd argument
            // typed by the user; the Operator built below gets the raw pwd instead.
            GlobalData.SecretPwd = row["login_pwd"].ToString();

            GlobalData.Session = row["session_id"].ToString();

            GlobalData.Token = row["user_token"].ToString();

            GlobalData.MiddleMan = row["middle_man"].ToString();
            
            UcfContext.SetUser(account);
            // 如果是根账户登录，则交易账户为空
            if (GlobalData.RootOperator)
            {
                // Root login: the logged-in account is itself the root account, so
                // TradeUserAccount is blanked. ConfirmSettReportList later picks Account or
                // TradeUserAccount by the same flag.
                GlobalData.Account = row["account"].ToString();
                GlobalData.TradeUserAccount = "";
            }
            else//交易账户登录，
            {
                // Trade-account login: the root account name comes from root_user_account and the
                // login's own account becomes TradeUserAccount.
                GlobalData.Account = row["root_user_account"].ToString();
                GlobalData.TradeUserAccount = row["account"].ToString();
            }
          
            GlobalData.UserFullName = row["part_full_name"].ToString();
            Operator op;
            op = new Operator();
            op.Account = GlobalData.Account;
            op.Password = pwd;
            // Token and DisplayName are derived from the root-level Account. For example, Account
            // "A1" with full name "X" gives Token "A1pcClient" and DisplayName "A1【X】".
            op.Token = GlobalData.Account + "pcClient";
            op.DisplayName = GlobalData.Account + "【" + GlobalData.UserFullName + "】";

            GetLoginList(op);
        }

        #endregion

        #region 获取Mac和IP

        /// <summary>
        /// Resolves GlobalData.ClientIP. If the ChaIP setting is missing or empty, the local IPv4
        /// address is used. Otherwise each semicolon-separated URL is asked in turn for an address,
        /// and the first reply holding a valid dotted IPv4 address wins; if none does, the local
        /// address is used after all.
        /// </summary>
        public static void GetMacAndIP()
        {
            try
            {
                string chaIP = ConfigurationManager.AppSettings["ChaIP"];
                if (chaIP == null || chaIP == "")
                {
                    GlobalData.ClientIP = GetLocalIp();
                    return;
                }
                // Split keeps empty entries, so "u1;;u2" gives "u1", "", "u2" and the empty middle
                // entry is skipped by the check below.
                string[] addList = chaIP.Split(';');
                string ip = "";
                bool isIP = false;
                foreach (var item in addList)
                {
                    if (item != "")
                    {
                        ip = GetServerNetIP(item);
                        if (ip != "")
                        { 
                             isIP= System.Text.RegularExpressions.Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
                             if (isIP)
                             {
                                 break;
                             }
                        }
                       
                    }
                }
                // ip and isIP hold the values from the last URL tried. A non-empty but invalid
                // address from that URL therefore falls through to the local address.
                if (ip != ""&isIP)
                    GlobalData.ClientIP = ip;
                else
                {
                    GlobalData.ClientIP = GetLocalIp();
                }

            }
            catch (Exception ex)
            {
                // On an exception GlobalData.ClientIP keeps whatever value it had before this
                // call.
                UcfContext.LogException(ex);
            }
        }


        public static string GetLocalIp()
        {
            IPAddress localip = null;
            try
            {
                IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
                // First throws InvalidOperationException when no IPv4 address is present. The
                // empty catch swallows it, leaving localip null so the loopback fallback applies.
                localip = ips.First(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
            }
            if (localip == null)
            {
                localip = IPAddress.Parse("127.0.0.1");
            }
            return localip.ToString();
        }

        public static string GetServerNetIP(string urlstr)
        {
            try
            {
                // A malformed URL throws UriFormatException here and ends up as an empty result.
                // Setting ServicePointManager.SecurityProtocol enables TLS 1.0, 1.1 and 1.2 for
                // the whole process, not just this request.
                Uri uri = new Uri(urlstr);
                UcfContext.LogInfo("Url:" + urlstr + "  uri:" + uri);
                //申明加密
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
                // Timeout (15 s) bounds getting the request stream and the response.
                // ReadWriteTimeout (20 s) bounds each read or write on the streams.
                req.Timeout = 15000;
                //等待接受数据 时间
                req.ReadWriteTimeout = 20000;
                req.KeepAlive = true;
                //采取POST方式必须加的Header
                req.Method = "POST";
                //表示是  表单数据  （这样在asp.net使用 This.Request.Forms就可以获取到数据）
                req.ContentType = "application/x-www-form-urlencoded";
                // The request is a POST with an empty form body. ContentLength must be set to 0
                // before GetRequestStream is called, and then zero bytes are written.
                req.ContentLength = 0;

                req.CookieContainer = new System.Net.CookieContainer();
                req.GetRequestStream().Write(new byte[0], 0, 0);

                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; QQWubi 133; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; CIBA; InfoPath.2)";
                System.Net.HttpWebResponse rep = (System.Net.HttpWebResponse)req.GetResponse();
                // The body is decoded as GB2312 text before the address is searched for in it.
                StreamReader reader = new StreamReader(rep.GetResponseStream(), Encoding.GetEncoding("GB2312"));
                string html = reader.ReadToEnd();
                reader.Close();

                //接受完数据  关闭所有对象
                req.Abort();
                rep.Close();
                // Takes the first dotted group of four 1–3 digit numbers with no range check. When
                // nothing matches, the failed Match converts to "", which callers read as no
                // address found.
                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(html, @"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}");
                return match.ToString();
            }
            catch (Exception ex)
            {
                UcfContext.LogInfo(ex.ToString());
                // Every failure (bad URL, timeout, HTTP error, decoding) is logged and becomes "".
                return "";
            }
        }


        /// <summary>
        /// Picks a MAC address from the text output of ipconfig/all and stores it in
        /// GlobalData.ClientMAC; nothing is returned.
        /// </summary>
        public static void GetMacByIpConfig()
        {
            // 获取第一个存在的有效Mac地址
            string result = "";
            var macList = new List<string>();
            // 匹配ipconfig /all命令的结果
            string ipconfigResult = ExecuteInCmd("chcp 437&&ipconfig/all");
            // Splitting on both CR and LF with RemoveEmptyEntries turns each CRLF into one break.
            // Each line is trimmed so the label checks below can use StartsWith.
            var readLines = from l in ipconfigResult.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                            select l.Trim();
            foreach (var line in readLines)
            {
                if (string.IsNullOrEmpty(line)) continue;
                // Everything after the first 36 characters of a trimmed "Physical Address" line is
                // kept as the address value; shorter lines are ignored.
                if (line.StartsWith("Physical Address") && line.Length > 36)
                {
                    macList.Add(line.Substring(36));
                }
                else if (line.StartsWith("DNS Servers") && line.Length > 36 && line.Substring(36).Contains("::"))
                {
                    // 如果使用Ipv6连接网络，则返回的Mac应该是匹配ipv6的网卡
                    macList.Clear();
                }
                else if (macList.Count > 0 && line.StartsWith("NetBIOS") && line.Contains("Enabled"))
                {
                    // Trace for three adapters A, B and C. A's address is collected, and then A's
                    // "NetBIOS ... Enabled" line sets result to A. B's address is collected, then
                    // a DNS line containing "::" clears the list. C's address is collected and C's
                    // NetBIOS Enabled line sets result to C. The last adapter reaching the NetBIOS
                    // check wins.
                    result = macList.Last();
                }
            }
            if (result == "")
            {
                // If no NetBIOS Enabled line followed a collected address, the first address still
                // in the list is used. FirstOrDefault gives null when the list is empty.
                result = macList.FirstOrDefault();
            }
            GlobalData.ClientMAC = result;
        }

        /// <summary>
        /// Runs cmdline in a hidden cmd.exe and returns its standard output. "&amp;exit" is
        /// appended so the shell ends after the command. Without it StandardOutput would never
        /// reach its end and ReadToEnd would block.
        /// </summary>
        public static string ExecuteInCmd(string cmdline)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                process.StandardInput.AutoFlush = true;
                process.StandardInput.WriteLine(cmdline + "&exit");
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                process.Close();
                return output;
            }
        }
        #endregion

        #region 登录
        /// <summary>
        /// Logs in synchronously with account, password, check code and token. Returns true only
        /// when the reply row has is_success "1" and no error_msg; result always receives a text to
        /// show. On success it fills GlobalData through the market-code parsing, the root-operator
        /// check and SaveAccountInfo, in that order.
        /// </summary>
        public static bool CheckLogin(string account, string pwd, string checkCode, string token, out string result)
        {
            bool resultValue = false;

            int functionID = T2FunctionID.Login;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    
                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    // The values must follow the order of the key list T2FuncPara returns for the
                    // login function: account (trailing spaces removed), password, client IP,
                    // exchange, business type, entrust way, check code, token.
                    List<object> values = new List<object>() { account.TrimEnd(), pwd, GlobalData.ClientIP, T2Data.ExchangeID, T2Data.BizType, T2Data.OpEntrustWay, checkCode, token };
                    // The logged copy puts '*' where the password goes, so the password is never
                    // written to the log.
                    List<object> logValues = new List<object>() { account.TrimEnd(), '*', GlobalData.ClientIP, T2Data.ExchangeID, T2Data.BizType, T2Data.OpEntrustWay, checkCode, token };
                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "Login", keys, logValues);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    // market_codes carries a packed byte array. The ToString test skips DBNull and
                    // empty values before the cast to byte[].
                    if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("market_codes") && dt.Rows[0]["market_codes"].ToString() != string.Empty)
                    {
                        DataTable marketCodeDT = GetDtFromByteArray((byte[])dt.Rows[0]["market_codes"]);
                        
                        if (marketCodeDT != null && marketCodeDT.Rows.Count > 0)
                        {
                            // The market collections are cleared only when the unpacked table has
                            // rows. A login reply without market codes keeps the previous
                            // MarketList and MarketDic.
                            GlobalData.MarketDic.Clear();
                            GlobalData.MarketList.Clear(); 
                            
                            foreach (DataRow row in marketCodeDT.Rows)
                            {
                                if (marketCodeDT.Columns.Contains("trade_model_code") && row["trade_model_code"].ToString() != string.Empty)
                                {
                                    string tradeModelCodes = row["trade_model_code"].ToString();
                                    string marketId = row["market_id"].ToString();
                                    string[] tradeModelCodeArr = tradeModelCodes.Split(',');

                                    if (tradeModelCodeArr != null && tradeModelCodeArr.Length > 0)
                                    {
                                        GlobalData.MarketList.Add(marketId);
                                        // "26" is checked before "8". Codes "8,26" therefore map
                                        // the market under key 11115 only, while "8" alone maps it
                                        // under 11112. Every row with non-empty codes is added to
                                        // MarketList whatever its codes are.
                                        if (Array.Exists(tradeModelCodeArr, e => e == "26"))
                                        {
                                            // When several markets carry the same code, the first
                                            // one keeps the key and later ones are skipped.
                                            if (!GlobalData.MarketDic.ContainsKey(11115))
                                            {
                                                GlobalData.MarketDic.Add(11115, marketId);
                                            }
                                        }
                                        else if (Array.Exists(tradeModelCodeArr, e => e == "8"))
                                        {
                                            if (!GlobalData.MarketDic.ContainsKey(11112))
                                            {
                                                GlobalData.MarketDic.Add(11112, marketId);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //使用用户ID和根用户ID来区分交易账户还是根账户
                    if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("user_id") && dt.Columns.Contains("root_user_id"))
                    {
                        string userId = dt.Rows[0]["user_id"].ToString();
                        string rootUserId = dt.Rows[0]["root_user_id"].ToString();
                        // A login counts as root when user_id equals root_user_id and is not
                        // empty. If either column is missing, RootOperator keeps its value from an
                        // earlier login.
                        if (userId == rootUserId && userId != string.Empty)
                        {
                            GlobalData.RootOperator = true;
                        }
                        else
                        {
                            GlobalData.RootOperator = false;
                        }
                    }

                    // Outcome order: no rows gives EirtConfig.T2ReturnNull. A non-empty error_msg
                    // gives that text. is_success "1" gives the success text and saves the
                    // account. Anything else gives the failure text.
                    if (dt == null || (dt != null && dt.Rows.Count == 0))
                    {

                        result = EirtConfig.T2ReturnNull;
                    }
                    else
                    {
                        DataRow userRow = dt.Rows[0];
                        if (!userRow.Table.Columns.Contains("error_msg") || userRow["error_msg"].ToString() == string.Empty)
                        {

                            string isSuccess = userRow["is_success"].ToString();
                            if (isSuccess.Equals("1"))
                            {

                                resultValue = true;
                                result = XMLForTxtHelper.GetMainContent("MainDisplay/LoginWnd/Display", "LoginSuccess");

                                // SaveAccountInfo runs after RootOperator has been set above,
                                // which it depends on.
                                SaveAccountInfo(account,pwd, userRow);

                            }
                            else
                            {
                                result = XMLForTxtHelper.GetMainContent("MainDisplay/LoginWnd/Display", "LoginFail");

                            }

                        }
                        else
                        {
                            result = userRow["error_msg"].ToString();

                        }

                    }

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                    // A T2Exception yields only its ErrorInfo text for display, while other
                    // exceptions yield their full ToString.
                    result = ex.ErrorInfo;
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                    result = ex.ToString();
                }
                finally
                {
                    // The message is released whether the request succeeded, failed or threw.
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            else
            {
                result = EirtConfig.T2Disconnect;
            }

            // The log line is written in the order function id, success flag, client IP, result
            // text.
            UcfContext.LogInfo(string.Format("{3}---{0}---{1}---{2}", resultValue, GlobalData.ClientIP, result, functionID));

            return resultValue;
        }
        #endregion

        #region 交易账户切换
        /// <summary>
        /// Sets GlobalData.MarketId from MarketDic using Id as the key filled by CheckLogin. For
        /// example, Id 11112 gives the market stored under 11112, and an unknown Id gives "".
        /// Market-scoped queries such as GetTradeDate and GetPostionNumConfig read MarketId
        /// afterwards.
        /// </summary>
        public static void SwitchTradeAccount(int Id)
        {

            if (GlobalData.MarketDic != null && GlobalData.MarketDic.ContainsKey(Id))
            {
                GlobalData.MarketId = GlobalData.MarketDic[Id];
            }
            else
            {
                GlobalData.MarketId = "";
            }
        }
        #endregion

        #region 获取交易账户和权限列表

        /// <summary>
        /// Loads the trade accounts of GlobalData.UserId into GlobalData.LstTradeAccout, one
        /// TradeAccountModel per reply row. Returns true only when at least one row arrived.
        /// </summary>
        public static bool GetOperatorList()
        {

            bool isSuccess = false;

            int functionID = T2FunctionID.QueryOperatorList;
            string marketId = "";
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    List<object> values = new List<object>() { GlobalData.UserId };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetOperatorList", keys, values);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The list is cleared only once rows have arrived, so an empty reply
                        // leaves the previous accounts in place.
                        GlobalData.LstTradeAccout.Clear();

                        foreach (DataRow row in dt.Rows)
                        {
                            marketId = row["market_id"].ToString();

                            var Item = new TradeAccountModel()
                            {
                                UserID = row["user_id"].ToString(),
                                TradeAccount = row["trade_account"].ToString(),
                                Prop = row["account_property"].ToString(),
                                MarketID = row["market_id"].ToString(),
                                SettlementAccount = row["settlement_account"].ToString()
                            };
                            GlobalData.LstTradeAccout.Add(Item);
                        }
                        isSuccess = true;
                    }
                    else
                    {
                        UcfContext.LogInfo("交易员账号获取为空");
                    }
                }
                catch (T2Exception ex)
                {
                    // On a failed request or a lost link the list is emptied. GetSalePrice then
                    // finds no account and sends nothing.
                    GlobalData.LstTradeAccout.Clear();
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    GlobalData.LstTradeAccout.Clear(); 
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            else
            {
                GlobalData.LstTradeAccout.Clear(); 
            }
            UcfContext.LogInfo(string.Format("{0}---{1}", functionID, isSuccess));

            return isSuccess;
        }
        #endregion

        #region 获取实时菜单
        /// <summary>
        /// Returns true only when the first reply row has user_type "1". An empty reply, a missing
        /// column, another value, a failure or a lost link all give false.
        /// </summary>
        public static bool GetSellerMenu()
        {

            bool result = false;
            int functionID = 80051163;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = new List<string>() { "user_id"};

                    List<object> values = new List<object>() { GlobalData.UserId};

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetSellerMenu", keys, values);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Columns.Contains("user_type") && dt.Rows[0]["user_type"].ToString() != string.Empty)
                        {
                            string lockStatus = dt.Rows[0]["user_type"].ToString();
                            if (lockStatus == "1")
                            {
                                result = true;
                            }
                        }
                    }


                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            return result;
        }
        #endregion

        #region 获取当前交易日格式化日期
        /// <summary>
        /// Returns the current trade date for GlobalData.MarketId as a digit string, or "" when
        /// disconnected, on failure or when the reply has no usable result.
        /// </summary>
        public static string GetTradeDate()
        {
            string tradeDate = "";
            int functionID = T2FunctionID.GetTradeDate;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    // The market comes from GlobalData.MarketId, so SwitchTradeAccount must have
                    // run first for the date to belong to the intended market.
                    List<object> values = new List<object>() { GlobalData.MarketId };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetOperatorList", keys, values);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt == null)
                    {
                        UcfContext.LogInfo("GetOperatorList=null");
                    }
                    if (dt != null && dt.Rows.Count == 0)
                    {
                        UcfContext.LogInfo("GetOperatorList,dt.Rows.Count=0");
                    }
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        if (dt.Columns.Contains("result") && dt.Rows[0]["result"].ToString() != string.Empty)
                        {
                            // Trace: a result of the form "YYYY-MM-DD hh:mm:ss" splits on the
                            // space into "YYYY-MM-DD", and removing the dashes gives "YYYYMMDD".
                            string[] arrRreturn = dt.Rows[0]["result"].ToString().Split(' ');
                            if (arrRreturn != null && arrRreturn.Length > 0)
                            {
                                tradeDate = arrRreturn[0].Replace("-", "");
                                UcfContext.LogInfo("获取的交易日期为" + tradeDate);
                            }
                        }
                    }

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            return tradeDate;

        }
        #endregion

        #region 退出
        /// <summary>
        /// Sends the logout request for the current account and user. Returns true when the request
        /// completes without an exception; the reply table is not read. Returns false when the link
        /// is down.
        /// </summary>
        public static bool ExitClient()
        {
            bool resultValue = true;

            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = T2FunctionID.Exit;

                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    List<object> values = new List<object>() { GlobalData.Account, GlobalData.ClientIP, T2Data.OpEntrustWay, GlobalData.UserId };
                    List<object> logValues = new List<object>() { GlobalData.Account, GlobalData.ClientIP, T2Data.OpEntrustWay, GlobalData.UserId };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "ExitClient", keys, logValues);
                    UcfContext.LogInfo(logContent);
                    UcfContext.T2.GetDataTable(esbMsg, keys, values);

                }
                catch (T2Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            else
            {
                resultValue = false;
            }

            return resultValue;
        }
        #endregion

        #region 获取功能菜单
        /// <summary>
        /// Fetches the menu table for GlobalData.Session, passing 20000 as the timeout argument.
        /// Returns null when disconnected or on failure.
        /// </summary>
        public static DataTable GetMenuList()
        {

            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = 306192;

                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = new List<string>() { "session_id" };

                    List<object> values = new List<object>() { GlobalData.Session };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetMenuList", keys, values);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values, null, 20000);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            else
            {

            }
            return dt;
        }
        #endregion


        #region  一开始获取库存数量
        /// <summary>
        /// Queries goods data for code with goods_mode "26", request_num from
        /// T2Data.OnceQueryAmount and position_int 0. Returns the raw table or null.
        /// GetGoodsInfo(string) sends the same request without the explicit timeout.
        /// </summary>
        public static DataTable GetStockAmount(string code)
        {

            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = 80056051;

                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = new List<string>() { "goods_code", "goods_mode", "request_num", "position_int" };


                    List<object> values = new List<object>() { code, "26", T2Data.OnceQueryAmount, 0 };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetStockAmount", keys, values);
                    UcfContext.LogInfo(logContent);
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values, null, 20000);

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            return dt;
        }

        #endregion

        #region 设置不再提示公告

        /// <summary>
        /// Sends the notices string for GlobalData.UserId. Returns true when the request completes
        /// without an exception, without looking at the reply; returns false on failure or a lost
        /// link.
        /// </summary>
        public static bool SetReadNotic(string notices)
        {
           bool resultValue = true;

            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = 313939;
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = new List<string>() { "user_id","notices"};
                    List<object> values = new List<object>() { GlobalData.UserId,   notices};
                    List<object> logValues = new List<object>() { GlobalData.UserId,   notices};

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "ReadNotice", keys, logValues);
                    UcfContext.LogInfo(logContent);

                    DataTable dt =null;
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt == null)
                    {
                        
                    }
                    if (dt != null && dt.Rows.Count == 0)
                    {
                        
                    }
                }
                catch (T2Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
            else
            {
                resultValue = false;
            }

            return resultValue;

        }

        #endregion

        #region 交易签到
        /// <summary>
        /// Sends the sign-in query asynchronously, so the answer reaches callback. Failures are
        /// only logged and nothing happens when the link is down.
        /// </summary>
        public static void GetSignResult(OnReceivedDataTableDelegate callback)
        {
            int functionID = 322062;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                List<string> keys = T2FuncPara.GetT2Para(functionID);

                // The root id is the user's own id for a root login and RootUserId for a
                // trade-account login. The same rule recurs in the hazard and agreement requests.
                string rootID = GlobalData.RootOperator ? GlobalData.UserId : GlobalData.RootUserId;

                List<object> values = new List<object>() { rootID, GlobalData.ClientIP, 999, 1 };
                //异步
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;


                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetSignResult", keys, values);
                    UcfContext.LogInfo(logContent);
                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    // The message is released as soon as AsyncGetDataTable has been called, not
                    // when the callback runs.
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }
            else
            {

            }

        }
        #endregion

        #region  险警提示
        /// <summary>
        /// 险警提示
        /// </summary>
        public static void GetHazardousPeriodResult(OnReceivedDataTableDelegate callback)
        {
            // Same asynchronous flow as GetSignResult, sending the root id and T2Data.BizType; the
            // reply reaches callback.
            int functionID = 322082;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                List<string> keys = T2FuncPara.GetT2Para(functionID);

                string rootID = GlobalData.RootOperator ? GlobalData.UserId : GlobalData.RootUserId;

                List<object> values = new List<object>() { rootID, T2Data.BizType };
                //异步
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetHazardousPeriodResult", keys, values);
                    UcfContext.LogInfo(logContent);
                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }
            else
            {

            }
        }

        #endregion

        #region 消息

        /// <param name="noticeType">消息类型   0为系统消息,1为业务消息,空为全部</param>
        /// <param name="readStatus">消息读取状态,0为未读,1为已读,空为全部</param>
        public static bool GetNoticeInfoList(string noticeType, string readStatus, List<string> marketList, OnReceivedDataTableDelegate callback, int pageSize, int pageNo)
        {

            // Sends an asynchronous notice-list query. Slot 3 of the values is the market filter:
            // it stays "" unless marketList has entries, in which case it becomes a packed byte
            // array.
            bool result = false;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMessage = null;
                try
                {
                    int functionID = T2FunctionID.GetNoticeInfoList;

                    esbMessage = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMessage.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    List<object> values = new List<object>() { noticeType, readStatus, GlobalData.UserId, "", pageSize, pageNo };

                    // marketList must not be null: Count would throw inside the try, the error
                    // would be logged and no request sent. If packing throws, the empty catch
                    // leaves slot 3 as "".
                    if (marketList.Count > 0)
                    {
                        IT2Packer packer = UcfContext.T2.GetT2Packer();
                        try
                        {
                            values[3] = AddMarketIDListPack(packer, marketList);
                        }
                        catch { }
                    }

                    UcfContext.T2.AsyncGetDataTable(esbMessage, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMessage);
                }
            }

            return result;

        }

        public static bool GetGenInfoList(string state, OnReceivedDataTableDelegate callback, int pageSize, int pageCount)
        {

            // Sends an asynchronous query with state, GlobalData.UserId, page size and page count
            // in the key order from T2FuncPara. The data reaches callback.
            bool result = false;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMessage = null;
                try
                {
                    int functionID = T2FunctionID.GetGenInfoList;

                    esbMessage = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMessage.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    List<object> values = new List<object>() { state, GlobalData.UserId, pageSize, pageCount };

                    UcfContext.T2.AsyncGetDataTable(esbMessage, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMessage);
                }
            }

            return result;

        }

        /// <summary>
        /// Packs the ids as a one-column dataset with field "market_id" and one row per entry, and
        /// returns the packer's buffer. For example, ["M1","M2"] gives a field with two values.
        /// BeginPack must come before AddField and AddValue, and EndPack before PackerBuffer is
        /// read.
        /// </summary>
        private static byte[] AddMarketIDListPack(IT2Packer packer, List<string> market_id_list)
        {
            packer.BeginPack();
            packer.AddField("market_id", T2PackerFieldType.PT_STR, 16000000, 4); //[市场ID]
            foreach (string marketId in market_id_list)
            {
                packer.AddValue(marketId);
            }
            packer.EndPack();
            return packer.PackerBuffer;
        }

        /// <summary>
        /// Packs a list of ids the same way as AddMarketIDListPack. signType "1" names the field
        /// "sign_center_id", and any other value names it "sign_id".
        /// </summary>
        private static byte[] AddSignIDListPack(IT2Packer packer, List<string> sign_id_list, string signType)
        {
            packer.BeginPack();
            if ("1".Equals(signType))
            {
                packer.AddField("sign_center_id", T2PackerFieldType.PT_STR, 16000000, 4);
            }
            else
            {
                packer.AddField("sign_id", T2PackerFieldType.PT_STR, 16000000, 4);
            }
           
            foreach (string signId in sign_id_list)
            {
                packer.AddValue(signId);
            }
            packer.EndPack();
            return packer.PackerBuffer;
        }


        /// <summary>
        /// 消息
        /// </summary>
        /// <param name="readStatus">消息读取状态,0为未读,1为已读,空为全部</param>
        public static bool GetNoticeList(string noticeType, OnReceivedDataTableDelegate callback, int pageSize, int pageNo, string readStatus)
        {

            // Sends an asynchronous notice query made of GlobalData.UserId, readStatus and
            // GlobalData.GMTDate under fixed keys; the rows reach callback.
            bool result = false;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMessage = null;
                try
                {
                    int functionID = 313940;

                    esbMessage = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMessage.SystemNo = 2;

                    List<string> keys = new List<string>() { "user_id", "read_status", "create_date" };

                    List<object> values = new List<object>() { GlobalData.UserId,  readStatus, GlobalData.GMTDate };

                   

                    UcfContext.T2.AsyncGetDataTable(esbMessage, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMessage);
                }
            }

            return result;

        }
        /// <summary>
        /// Returns the notice rows for code synchronously. Returns null when no user is logged in,
        /// when the reply is empty, when the link is down or on failure.
        /// </summary>
        public static DataTable GetNoticeDetail(string code)
        {
            if (string.IsNullOrEmpty(GlobalData.UserId))
            {
                return null;
            }
            DataTable resultValue = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                int functionID = T2FunctionID.GetNoticeInfoByCode;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                List<object> values = new List<object>() { code};
           
                try
                {
                    
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
            
                    DataTable dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt == null || dt.Rows.Count < 1)
                    {
                        // Returning from inside the try still runs the finally block, so the
                        // message is released on this path too.
                        return null;
                    }
                    resultValue = dt;

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return resultValue;
        }
     
        /// <summary>
        /// Asynchronous form of GetNoticeDetail using the same function id; the rows reach
        /// callback.
        /// </summary>
        public static bool GetNoticeInfoListByCode(string code, OnReceivedDataTableDelegate callback)
        {

            bool result = false;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMessage = null;
                try
                {
                    int functionID = T2FunctionID.GetNoticeInfoByCode;

                    esbMessage = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMessage.SystemNo = 2;

                    List<string> keys = T2FuncPara.GetT2Para(functionID);

                    List<object> values = new List<object>() { code };

                    UcfContext.T2.AsyncGetDataTable(esbMessage, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMessage);
                }
            }

            return result;

        }

        #endregion

        #region 代理协议签署

        /// <summary>
        /// Sends an agreement signing asynchronously. agent_flag picks which id slot carries the
        /// user. With "Y", rootId gets the id and agree type is "2". With "N", opId gets the id and
        /// agree type is "1". Any other flag leaves both ids empty with type "1". The id is the
        /// user's own for a root login and RootUserId otherwise.
        /// </summary>
        public static void SignProviderAgree(string agent_flag, List<string> signIdList,List<string> signCenterIdList, OnReceivedDataTableDelegate callback)
        {
            int functionID = 322064;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                string opId = "";
                string rootId = "";
                if (GlobalData.RootOperator)
                {
                    opId = agent_flag == "N" ? GlobalData.UserId : "";
                    rootId = agent_flag == "Y" ? GlobalData.UserId : "";
                }
                else
                {
                    opId = agent_flag == "N" ? GlobalData.RootUserId : "";
                    rootId = agent_flag == "Y" ? GlobalData.RootUserId : "";
                }

                string agreeType = agent_flag == "Y" ? "2" : "1";

                // Slots 4 and 5 start empty and are replaced below by packed sign_id and
                // sign_center_id lists when those lists have entries. Both lists must not be null,
                // and this step runs outside any try.
                List<object> values = new List<object>() { opId, rootId, agreeType, GlobalData.ClientIP, "", "" };
                if (signIdList.Count > 0)
                {
                    IT2Packer packer = UcfContext.T2.GetT2Packer();
                    try
                    {
                        values[4] = AddSignIDListPack(packer, signIdList, "0");
                    }
                    catch { }
                }

               
                if (signCenterIdList.Count > 0)
                {
                    IT2Packer packer = UcfContext.T2.GetT2Packer();
                    try
                    {
                        values[5] = AddSignIDListPack(packer, signCenterIdList, "1");
                    }
                    catch { }
                }

               
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;


                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "SignProviderAgree", keys, values);
                    UcfContext.LogInfo(logContent);
                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }

        }
        #endregion

        #region 查询是否需要签署代理
        /// <summary>
        /// 查询是否需要签署代理
        /// </summary>
        public static bool SignAgreeQuery(string agent_flag, OnReceivedDataTableDelegate callback)
        {

            // Asks asynchronously whether an agreement must be signed, sending agent_flag itself
            // as the third value. Ids are chosen as in SignProviderAgree. Returns false only when
            // sending throws or the link is down.
            bool resultValue = true;
            int functionID = 322067;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                string opId = "";
                string rootId = "";
                if (GlobalData.RootOperator)
                {
                    opId = agent_flag == "N" ? GlobalData.UserId : "";
                    rootId = agent_flag == "Y" ? GlobalData.UserId : "";
                }
                else
                {
                    opId = agent_flag == "N" ? GlobalData.RootUserId : "";
                    rootId = agent_flag == "Y" ? GlobalData.RootUserId : "";
                }

                List<object> values = new List<object>() { opId, rootId, agent_flag, 999, 1 };

                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;


                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "SignAgreeQuery", keys, values);
                    UcfContext.LogInfo(logContent);
                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    resultValue = false;
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }
            else
            {
                resultValue = false;
            }
            
            return resultValue;

            
        }

        #endregion

        #region  获取K线查询权限
        /// <summary>
        ///  获取K线查询权限
        /// </summary>
        public static void GetKLineAuthority()
        {
            // Fetches both K-line permissions one after the other, each with its own synchronous
            // request. Each stores its result in GlobalData.KLineAuthorityDic.
            GetKLineAuthority_YS();
            GetKLineAuthority_DD();
        }

        /// <summary>
        ///  获取订单交易K线查询权限
        /// </summary>
        public static void GetKLineAuthority_DD()
        {
            // Reads the "K_AUTHORITY" setting and stores true under key 11112 only when the first
            // row's result is "1".
            if (UcfContext.T2.Connected)
            {
                int functionID = 315010;
                string result = "";
                IT2ESBMessage esbMsg = null;


                List<string> keys = new List<string>() { "key" };
                List<object> values = new List<object>() { "K_AUTHORITY" };

                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetTransDescInfo_K_AUTHORITY", keys, values);
                    UcfContext.LogInfo(logContent);
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Columns.Contains("result"))
                        {
                            result = FormatterHelper.GetColStringValue(dt, dt.Rows[0], "result");
                        }
                    }

                }
                catch (T2Exception ex)
                {
                    // Only T2Exception is caught here. Any other exception propagates to the
                    // caller after finally releases the message, and the dictionary is then not
                    // updated.
                    UcfContext.LogError(ex.ToString());

                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

                // result stays "" after an empty reply or a T2Exception, so it yields false. The
                // indexer adds the key or overwrites an existing value.
                bool isValue = result == "1";
                GlobalData.KLineAuthorityDic[11112]=isValue;

                UcfContext.LogInfo("订单交易的k线权限为 " + result);
            }
        }

        /// <summary>
        ///  获取预售K线查询权限
        /// </summary>
        private static void GetKLineAuthority_YS()
        {
            if (UcfContext.T2.Connected)
            {

                // Reads the "is_show_kline" setting and stores true under key 11115 only when the
                // first row's value is "1". As in the DD variant, only T2Exception is caught.
                int functionID = 80054643;

                string result = "";
                IT2ESBMessage esbMsg = null;

                List<string> keys = new List<string>() { "key", "isShow" };
                List<object> values = new List<object>() { "is_show_kline", "1" };
                DataTable dt = null;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetKLineAuthorityById", keys, values);
                    UcfContext.LogInfo(logContent);
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("value"))
                    {
                        result = FormatterHelper.GetColStringValue(dt, dt.Rows[0], "value");
                    }
                    else
                    {
                        GlobalData.KLineAuthorityDic[11115] = false;
                    }
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
                // Whatever happened above, this line decides the stored value: "1" gives true, and
                // anything else, including "", gives false.
                bool isValue = result == "1";
                GlobalData.KLineAuthorityDic[11115] = isValue;

                UcfContext.LogInfo("预售的k线权限为 " + result);

            }
        }

        #endregion

        #region  更新session

        /// <summary>
        /// Sends an asynchronous session update for GlobalData.UserId; the reply reaches callback
        /// and failures are only logged.
        /// </summary>
        public static void UpdateSession(OnReceivedDataTableDelegate callback)
        {
            int functionID = T2FunctionID.UpdateSession;
            if (UcfContext.T2.Connected)
            {

                IT2ESBMessage esbMsg = null;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                List<object> values = new List<object>() { GlobalData.UserId};
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "UpdateSession", keys, values);
                    UcfContext.LogInfo(logContent);

                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());

                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }
        }
        #endregion

        #region 心跳用户

        public static void LoginUserHeartBeat(OnReceivedDataTableDelegate callback)
        {
            // Sends an asynchronous heartbeat with the user id and token. resultValue is only
            // written to the log: it stays false after a normal send and becomes true when sending
            // throws or the link is down.
            bool resultValue = false;
            int functionID = T2FunctionID.HeartBeat;
            if (UcfContext.T2.Connected)
            {

                IT2ESBMessage esbMsg = null;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                List<object> values = new List<object>() { GlobalData.UserId, GlobalData.Token };
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "LoginUserHeartBeat", keys, values);
                    UcfContext.LogInfo(logContent);

                    UcfContext.T2.AsyncGetDataTable(esbMsg, callback, keys, values);
                }
                catch (T2Exception ex)
                {
                    resultValue = true;
                    UcfContext.LogError(ex.ToString());

                }
                catch (Exception ex)
                {
                    resultValue = true;
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

            }
            else
            {
                resultValue = true;
            }
            UcfContext.LogInfo(string.Format("{0}--{1}",functionID,resultValue));

        }


        #endregion

        #region 查询市场列表

        /// <summary>
        /// Fetches market information synchronously with a single empty value for the one
        /// parameter. Returns null when disconnected or on failure.
        /// </summary>
        public static DataTable GetMarketInfo(OnReceivedDataTableDelegate callback)
        {
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                int functionID = T2FunctionID.GetMarketInfo;

                List<string> keys = T2FuncPara.GetT2Para(functionID);
                List<object> values = new List<object>() { "" };
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    dt=UcfContext.T2.GetDataTable(esbMsg, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
          return dt;

        }

        #endregion

        #region 查询市场公告列表

        /// <summary>
        /// Returns one page of notices for GlobalData.UserId. totalAmount receives the total_item
        /// count. The items column holds a packed byte array that is unpacked into the returned
        /// table. Returns null when no user is logged in, when the reply or items are empty, or on
        /// failure.
        /// </summary>
        public static DataTable GetNotice(int pageCount, int pageSize, int curPage, ref int totalAmount)
        {
            if (string.IsNullOrEmpty(GlobalData.UserId))
            {
                return null;
            }

            DataTable resultValue = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                int functionID = T2FunctionID.GetNotice;

                List<string> keys = T2FuncPara.GetT2Para(functionID);


                List<object> values = new List<object>() { GlobalData.UserId, pageCount, pageSize, curPage};
           
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);

                    esbMsg.SystemNo = 2;
                    UcfContext.LogInfo("GetNotice Begin");

                    DataTable dt =UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    UcfContext.LogInfo("GetNotice END");

                    if (dt == null || dt.Rows.Count < 1)
                    {
                        return null;
                    }
                    // totalAmount is written before items is checked, so it is updated even when
                    // null is returned for empty items. A DBNull total makes Convert throw, the
                    // exception is caught, and both the total and the result stay unset.
                    totalAmount = Convert.ToInt32(dt.Rows[0]["total_item"]);
                    object contentObj = dt.Rows[0]["items"];
                    // DBNull or an empty value converts to "", which means there are no items.
                    if(string.IsNullOrEmpty(contentObj.ToString()))
                    {
                        return null;
                    }

                    byte[] noticeContent = (byte[])contentObj;

                    if (noticeContent == null)
                    {
                        return null;
                    }
                    // The unpacker reads the packed items. An empty result yields null instead of
                    // an empty table.
                    IT2UnPacker packer = new T2UnPacker(noticeContent);
               
                       

                    if (packer == null || packer.IsEmpty)
                    {
                        return null;
                    }


                    resultValue = packer.ToDataTable();
                    
                   

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return resultValue;
        }
        #endregion

        #region 修改公告状态---1标为已读
        /// <summary>
        /// 修改公告状态---1标为已读
        /// </summary>
        /// <param name="code"></param>
        public static   void ModifyNoticeStatusByCode(string code)
        {
            // Sends code with status "1" and the value 20 to the notice update function. The reply
            // table is not used and failures are only logged.
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                int functionID = T2FunctionID.ModifyNotice;

                List<string> keys = T2FuncPara.GetT2Para(functionID);

                List<object> values = new List<object>() { code, "1",20 };
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);

                    esbMsg.SystemNo = 2;

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "ModifyNoticeStatusByCode", keys, values);
                    UcfContext.LogInfo(logContent);

                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }
        }
        #endregion

        #region 公共功能

        /// <summary>
        /// Unpacks a packed byte array into a DataTable, returning null when the unpacked dataset
        /// is empty. CheckLogin, GetStatementList and their callers use this to open nested binary
        /// columns.
        /// </summary>
        public static DataTable GetDtFromByteArray(byte[] msg)
        {

            IT2UnPacker packer = new T2UnPacker(msg);

            if (packer == null || packer.IsEmpty)
            {
                return null;
            }
            return packer.ToDataTable();
        }


        /// <summary>
        /// 查询是交易员还是根用户
        /// </summary>
        /// <returns></returns>
        public static DataTable GetIsOperator()
        {

            // Fetches the user record for GlobalData.UserId and returns it. It also copies
            // cellPhone and personAddr from the first row into GlobalData when those columns are
            // present.
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = 306027;


                    List<string> keys = new List<string>() { "user_id" };

                    List<object> values = new List<object>() { GlobalData.UserId };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetIsOperator", keys, values);
                    UcfContext.LogInfo(logContent);
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        if (dt.Columns.Contains("cellPhone"))
                        {
                            GlobalData.cellPhone = dr["cellPhone"].ToString();
                        }
                        if (dt.Columns.Contains("personAddr"))
                        {
                            GlobalData.personAddr = dr["personAddr"].ToString();
                        }
                    }
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return dt;
        }


        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetGoodsInfo()
        {

            // Fetches the goods table for GlobalData.UserId synchronously. Returns null when
            // disconnected or on failure.
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID =  80051099;


                    List<string> keys = new List<string>() { "user_id" };

                    List<object> values = new List<object>() { GlobalData.UserId };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetGoodsInfo", keys, values);
                    UcfContext.LogInfo(logContent);
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return dt;
        }

        // 商品 的数据信息
        public static DataTable GetGoodsInfo(string code)
        {

            // Same request as GetStockAmount (goods code, mode "26", request_num and position 0)
            // but with the default timeout of GetDataTable.
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                try
                {
                    int functionID = 80056051;

                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<string> keys = new List<string>() { "goods_code", "goods_mode", "request_num", "position_int" };


                    List<object> values = new List<object>() { code, "26", T2Data.OnceQueryAmount, 0 };

                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetGoodsInfo", keys, values);
                    UcfContext.LogInfo(logContent);
                    dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return dt;
        }

        /// <summary>
        ///  出售价
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSalePrice()
        {

            // Fetches sale prices for the current market. Nothing is sent, and null is returned,
            // unless LstTradeAccout holds an account whose MarketID equals GlobalData.MarketId
            // with a non-empty TradeAccount. So GetOperatorList and SwitchTradeAccount must have
            // run first.
            DataTable dt = null;
            if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;
                int functionID = 80056041;
               

                TradeAccountModel model = GlobalData.LstTradeAccout.FirstOrDefault(a => a.MarketID == GlobalData.MarketId);
                if (model != null && model.TradeAccount != "")
                {

                    List<string> keys = new List<string>() 
                    { 
                        "trade_user_id","trade_account","market_id"
                    };
                    List<object> values = new List<object>() 
                    { 
                        GlobalData.UserId, model.TradeAccount, GlobalData.MarketId
                    };

                    try
                    {
                        esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                        esbMsg.SystemNo = 2;
                        
                        string logContent = TradeHelper.GetTradeInfoStr(functionID, "GetIsOperator", keys, values);
                        UcfContext.LogInfo(logContent);

                        dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    }
                    catch (T2Exception ex)
                    {
                        UcfContext.LogError(ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogError(ex.ToString());
                    }
                    finally
                    {
                        UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                    }

                }
                    
                
            }

            return dt;
        }
        #endregion

        #region

        /// <summary>
        /// Returns the configured count for GlobalData.MarketId, defaulting to 5. A result of 0, an
        /// empty reply, a missing column, an unconvertible value or a failure all give 5. For
        /// example, a result of "10" gives 10.
        /// </summary>
        public static int GetPostionNumConfig() 
        {
           
            int defaultvalue = 5;

            if (UcfContext.T2.Connected)
            {

                IT2ESBMessage esbMsg = null;
                int functionID = 315257;
                List<string> keys = new List<string>() 
                { 
                    "market_id"
                };

                List<object> values = new List<object>() 
                { 
                    GlobalData.MarketId
                };

                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    
                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "获取档位数量配置信息", keys, values);
                    UcfContext.LogInfo(logContent);

                    DataTable dt = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Columns.Contains("result"))
                        {
                           int configValue = Convert.ToInt32(dt.Rows[0]["result"]);
                           if (configValue != 0)
                           {
                               defaultvalue = configValue;
                           }
                           else
                           {
                               defaultvalue = 5;
                           }
                        }

                    }
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return defaultvalue;
        }
        #endregion

        #region  异步下发函数

        /// <summary>
        /// 异步请求并进行验证
        /// </summary>
        public static void AsyncSendT2(int funcID, string userFor, List<string> keys, List<object> values, OnReceivedDataTableDelegate callBack, ref T2Exception t2ex, IList<object> logValues = null)
        {
            // Shared asynchronous sender. It returns at once when the link is down, leaving t2ex
            // untouched, so callers that read a null t2ex as success must check the connection
            // themselves. A T2Exception is copied into t2ex. Other exceptions are only logged, and
            // the reply always reaches callBack.
            IT2ESBMessage esbMsg = null;
            if (!UcfContext.T2.Connected) return;
            try
            {
                esbMsg = UcfContext.T2.GetT2Esbmsg(funcID, -1, -1, -1, -1);
                esbMsg.SystemNo = 2;
                string logContent;
                // logValues lets a caller log a masked copy of the values while the real values
                // are sent.
                if (logValues != null)
                {
                    logContent = TradeHelper.GetTradeInfoStr(funcID, userFor, keys, logValues);
                }
                else
                {
                    logContent = TradeHelper.GetTradeInfoStr(funcID, userFor, keys, values);
                }
                UcfContext.LogInfo(logContent);

                UcfContext.T2.AsyncGetDataTable(esbMsg, callBack, keys, values);

            }
            catch (T2Exception ex)
            {
                t2ex = ex;
                UcfContext.LogError("T2funcID=" + funcID + ex.ToString());
            }
            catch (Exception ex)
            {
                UcfContext.LogError("funcID=" + funcID + ex.ToString());
            }
            finally
            {
                UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
            }
        }


        #endregion

        #region  同步下发函数
        /// <summary>
        ///  同步分发函数
        /// </summary>
        public static DataTable SyncSendT2(int funcID, string userFor, List<string> keys, List<object> values, ref T2Exception t2ex, ref string errofInfo, IList<object> logValues = null, int timeout = 10000)
        {
            // Shared synchronous sender with a configurable timeout, 10000 by default. It does not
            // check the connection. Returns the reply table, or null after any exception.
            IT2ESBMessage esbMsg = null;

            DataTable dt = null;
            try
            {
                esbMsg = UcfContext.T2.GetT2Esbmsg(funcID, -1, -1, -1, -1);
                esbMsg.SystemNo = 2;
                string logContent;
                if (logValues != null)
                {
                    logContent = TradeHelper.GetTradeInfoStr(funcID, userFor, keys, logValues);
                }
                else
                {
                    logContent = TradeHelper.GetTradeInfoStr(funcID, userFor, keys, values);
                }
                UcfContext.LogInfo(logContent);

                dt = UcfContext.T2.GetDataTable(esbMsg, keys, values, null, timeout);
            }
            catch (T2Exception ex)
            {
                t2ex = ex;
                // The error text is read from esbMsg before finally releases it, which is why this
                // happens inside the catch.
                errofInfo = GetErrorInfo(esbMsg);
                UcfContext.LogError(ex.ToString());
            }
            catch (Exception ex)
            {
                UcfContext.LogError(ex.ToString());
            }
            finally
            {
                UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
            }

            return dt;
        }
        /// <summary>
        /// Extracts a readable message from the error_info field of a reply body. Returns "" when
        /// unpacking fails or the field cannot be read.
        /// </summary>
        public static string GetErrorInfo(IT2ESBMessage esbmsg)
        {
            string errorInfo = string.Empty;
            try
            {
                IT2UnPacker msgUnpacker = UcfContext.T2.GetT2UnPacker(esbmsg.MsgBody);
                if (msgUnpacker != null)
                {
                    string strError = msgUnpacker.GetStr("error_info");
                    // Trace: "[a][b][c]" split on ']' gives "[a", "[b", "[c", "" (four parts).
                    // Part 1 without its first character gives "b". With fewer than three parts
                    // the whole text is returned unchanged.
                    string[] strSplit = strError.Split(']');
                    if (strSplit.Length >= 3)
                    {
                        errorInfo = strSplit[1].Substring(1);
                    }
                    else
                    {
                        errorInfo = strError;
                    }
                }
                // The unpacker is released only when no exception occurred earlier in the try.
                UcfContext.T2.ReleaseT2UnPacker(msgUnpacker);
            }
            catch (Exception ex)
            {
                UcfContext.LogError(ex.ToString());
            }
            return errorInfo;
        }
        #endregion

        #region  json生成
        /// <summary>
        /// Builds a flat JSON object in which every value is written as a string. For example, keys
        /// ["a","b"] with values [1, "x\"y"] give {"a":"1","b":"x\"y"}. Keys and values are escaped
        /// with JavaScriptStringEncode. Lists of different lengths throw ArgumentException.
        /// </summary>
        public static string GetJsonObject(List<string> keys, List<object> values)
        {
            if (keys.Count != values.Count)
                throw new ArgumentException("长度有问题");

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                strBuilder.Append(string.Format(i == 0 ? "\"{0}\":\"{1}\"" : ",\"{0}\":\"{1}\"", HttpUtility.JavaScriptStringEncode(keys[i]), HttpUtility.JavaScriptStringEncode(Convert.ToString(values[i]))));
            }
            strBuilder.Append('}');
            return strBuilder.ToString();
        }
        #endregion


        #region 获取协议
        /// <summary>
        /// 查询协议
        /// </summary>
        public static bool GetAgreement(OnReceivedDataTableDelegate callback)
        {
            // Requests the agreement text asynchronously with a fixed one-entry key and value, and
            // returns true when it was handed off without a T2Exception.
            if (UcfContext.T2.Connected)
            {
                T2Exception t2ex = null;

                int funcID = 306156; 
                const string userFor = "获取注册协议";
                List<string> keys = new List<string>() { "1" };
                List<object> values = new List<object>() { 1};

                AsyncSendT2(funcID, userFor, keys, values, callback, ref t2ex);
                return t2ex == null;
            }
            else
            {
                return false;
            }
        }
        #endregion
        
        #region 查询结算结果列表
        /// <summary>
        /// 查询结算结果列表API
        /// </summary>
        /// <returns></returns>
        public static DataTable GetStatementList()
        {
            // Fetches unconfirmed ("N") statements for the user in the market stored under
            // MarketDic key 11112. It then unpacks report_file_list from the first reply row and
            // returns that as the table. Returns null when the reply is empty or the column is
            // empty.
            DataTable dt = null; 
            string err = "";
            if (UcfContext.T2.Connected)
            {
                T2Exception t2ex = null;

                try
                {
                    List<string> keys = new List<string> {"is_confirm", "user_id", "market_id" };
                    // The key 11112 is read without checking that it exists. When CheckLogin did
                    // not map it, KeyNotFoundException is caught below, logged, and null is
                    // returned.
                    List<object> values = new List<object> { "N",GlobalData.UserId, GlobalData.MarketDic[11112]};

                    DataTable reportDt = SyncSendT2(307339, "获取结算单", keys, values, ref t2ex, ref err);

                    if (reportDt != null && reportDt.Rows.Count > 0 && reportDt.Columns.Contains("report_file_list"))
                    {
                        if (reportDt.Rows[0]["report_file_list"].ToString() != "")
                            dt = GetDtFromByteArray((byte[])reportDt.Rows[0]["report_file_list"]);
                    }
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
            }

            return dt;
        }


        /// <summary>
        /// Same statement query restricted to tradeDays. It checks for the 11112 market first and
        /// returns null without sending when it is absent.
        /// </summary>
        public static DataTable GetStatementList(string tradeDays)
        {
            DataTable dt = null;
            string err = "";
            if (UcfContext.T2.Connected && GlobalData.MarketDic.ContainsKey(11112))
            {
                T2Exception t2ex = null;

                List<string> keys = new List<string> { "is_confirm", "user_id", "market_id", "trade_days" };
                List<object> values = new List<object> { "N", GlobalData.UserId, GlobalData.MarketDic[11112], tradeDays };

                DataTable reportDt = SyncSendT2(307339, "获取结算单", keys, values, ref t2ex, ref err);

                if (reportDt != null && reportDt.Rows.Count > 0 && reportDt.Columns.Contains("report_file_list"))
                {
                    if (reportDt.Rows[0]["report_file_list"].ToString() != "")
                        dt = GetDtFromByteArray((byte[])reportDt.Rows[0]["report_file_list"]);
                }
            }

            return dt;
        }
        #endregion


        #region 对结算单进行结算确认操作

        /// <summary>
        /// Confirms or rejects the statements for tradeDays using op as is_confirm. user_id carries
        /// RootUserId and confirm_user_id carries the logged-in user. Returns true only when the
        /// first row's success column is exactly "true"; otherwise msg gets result_msg from that
        /// row.
        /// </summary>
        public static bool ConfirmSettReportList(string op,string tradeDays, out string msg)
        {
           
            bool returnvalue = false;
            string err = "";
            msg = "";
            if (UcfContext.T2.Connected && GlobalData.MarketDic.ContainsKey(11112))
            {
               

                T2Exception t2ex = null;

                // The confirming account is the root Account for a root login and TradeUserAccount
                // for a trade-account login, as set in SaveAccountInfo.
                string confirmAccount = GlobalData.RootOperator ? GlobalData.Account : GlobalData.TradeUserAccount;

               
                List<string> keys = new List<string> { "is_confirm", "user_id", "market_id", "trade_days", "ip_address", "confirm_user_id", "confirm_user_account" };
                List<object> values = new List<object> { op, GlobalData.RootUserId, GlobalData.MarketDic[11112], tradeDays, GlobalData.ClientIP, GlobalData.UserId, confirmAccount};

                DataTable dt = SyncSendT2(307395, "结算单确认", keys, values, ref t2ex, ref err);

                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("report_file_list"))
                {
                    // Reaching this check also requires a report_file_list column. Without it the
                    // method returns false and msg stays "".
                    if (dt.Rows[0]["success"].ToString() == "true")
                    {
                        returnvalue = true;
                    }
                    else
                    {
                        returnvalue = false;
                        msg = dt.Rows[0]["result_msg"].ToString();
                    }
                      
                }
        
            }
            return returnvalue;
        }

        #endregion


        #region 注册功能
        /// <summary>
        /// 注册功能
        /// </summary>
        public static bool RegistorSys(string account, string partFullName, string pwd, string certType,string  certNo,string perZipcode,string cellPhone, string perEmail, string regChkCode,OnReceivedDataTableDelegate callback)
        {

            // Registers a new user by packing all form fields into one JSON string under the
            // single key "jsonObject" and sending it asynchronously. It does not check the
            // connection first. Returns false only when sending throws.
            List<string> formKeys = new List<string>() 
                        { 
                        "formCode",
                        "status",
                        "bizType",
                        "exchangeId",

                       
                       "account",
                        "partFullName",
                        "password",
                        "certType",
                        "certNo",
                        "perZipcode",
                        "cellPhone",
                        "perEmail",
                        "regChkCode",
                        "partCategories1"

                        
                        };
            // The status is the char '3'; GetJsonObject turns it into the JSON string "3".
            List<object> formValues = new List<object>()  
                    {
                        "BASIC_MCHT_USER_FORM",
                        '3',
                        "userReg",
                        T2Data.ExchangeID,
                       
                       account,
                        partFullName,
                      pwd ,
                        certType,
                        certNo,
                        perZipcode,
                        cellPhone,
                        perEmail,
                        regChkCode,
			            "mchtType02" 
                    };

                IT2ESBMessage esbMsg = null;
                bool result = true;
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(306118, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;

                    List<object> logFormValues = new List<object>(formValues);
                    // Index 6 is the password, so the logged copy shows '*' in its place.
                    logFormValues[6] = '*';
                    string logContent = TradeHelper.GetTradeInfoStr(306118, "会员注册", formKeys, logFormValues);
                    UcfContext.LogInfo(logContent);

                  
                    List<string> jsonKeys = new List<string>() 
                    { 
                        "jsonObject"
                    };
                    List<object> values = new List<object>() { GetJsonObject(formKeys, formValues) };

                    UcfContext.T2.AsyncGetDataTable(esbMsg,callback, jsonKeys, values);

                }
                catch (T2Exception ex)
                {
                    result = false;
                    UcfContext.LogError(ex.ToString());
                   
                }
                catch (Exception ex)
                {
                    result = false;
                    UcfContext.LogError(ex.ToString());
                 
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }

                return result;

        }

        #endregion

        #region 重置密码
        /// <summary>
        /// Requests a password reset for account with checkCode, asynchronously. Returns false when
        /// a T2Exception was caught or the link is down. AsyncSendT2 sends nothing while
        /// disconnected, which is why the connection is checked after the call.
        /// </summary>
        public static bool ResetPwd(string account, string checkCode, OnReceivedDataTableDelegate callback)
        {



            List<string> keys = new List<string>() 
                        { 
                            "pwd_type",
			                "auth_code",
			               "user_account"

                        };
            List<object> values = new List<object>() 
                    {
                        "password",
                        checkCode,
                        account
                    };
            
            T2Exception t2ex = null;
            AsyncSendT2(314309, "重置密码", keys, values, callback, ref t2ex);
            if (t2ex!=null || !UcfContext.T2.Connected)
                return false;


            return true;
           

        }
        #endregion

        #region 忘记密码获取验证码
        /// <summary>
        /// 忘记密码获取验证码
        /// </summary>
        public static bool GetForgetPWDCheckcode(string account,string cellPhone,OnReceivedDataTableDelegate callback)
        {
            // Asks for an SMS check code for a forgotten login password; the answer reaches
            // callback. Returns false when disconnected or when a T2Exception occurred.
            if (UcfContext.T2.Connected)
            {
                List<string> keys = new List<string>() { "send_type", "account", "cellPhone", "type" };

                List<object> values = new List<object>() { "sms", account, cellPhone, "forgetLoginPwd" };

                T2Exception t2ex = null;

                AsyncSendT2(314308, "获取验证码", keys,values, callback, ref t2ex);
                if (t2ex != null)
                    return false;
                return true;
                
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 获取注册验证码

        /// <summary>
        /// Uses the same function id as GetForgetPWDCheckcode but sends the type "reg_mobile" and
        /// the phone number as send_contact_str. Returns false when disconnected or when a
        /// T2Exception occurred.
        /// </summary>
        public static bool GetRegistorCheckCode(string phoneNo, OnReceivedDataTableDelegate callback)
        {
            if (UcfContext.T2.Connected)
            {
                
                List<string> keys = new List<string>() { "type", "send_type", "send_contact_str" };
                List<object> values = new List<object>() { "reg_mobile", "sms", phoneNo};

                T2Exception t2ex = null;

                AsyncSendT2(314308, "注册验证码", keys, values, callback, ref t2ex);
                if (t2ex != null)
                    return false;
                return true;

            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 日期转化

        /// <summary>
        /// Formats time as yyyyMMdd and parses it, giving an eight-digit integer such as YYYYMMDD.
        /// </summary>
        public static int DateTime2Int(DateTime time)
        {
            int returnvalue = 0;

            string temp = time.ToString("yyyyMMdd");
            if (!temp.Equals(""))
            {
                returnvalue = Convert.ToInt32(temp);
            }

            return returnvalue;

        }


        /// <summary>
        /// Decimal version of DateTime2Int. defaultValue is returned only when the formatted string
        /// is empty.
        /// </summary>
        public static decimal DateTime2Decimal(DateTime time, decimal defaultValue)
        {
            decimal returnvalue = defaultValue;
            string temp = time.ToString("yyyyMMdd");
            if (!temp.Equals(""))
            {
                returnvalue = Convert.ToDecimal(temp);
            }
            return returnvalue;

        }
        #endregion 

        #region 查询板块信息
       /// <summary>
       /// Fetches the plate list for GlobalData.MarketId synchronously. Returns the raw table, or
       /// null when disconnected or on failure.
       /// </summary>
       public static DataTable GetSystemPlateList()
       {
           DataTable resultValue = null;
           if (UcfContext.T2.Connected)
            {
                IT2ESBMessage esbMsg = null;

                int functionID = 315058;

                List<string> keys = new List<string>() { "marketId" };

                List<object> values = new List<object>() { GlobalData.MarketId };
           
                try
                {
                    esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                    esbMsg.SystemNo = 2;
                    string logContent = TradeHelper.GetTradeInfoStr(functionID, "获取板块列表", keys, values);
                    UcfContext.LogInfo(logContent);
                    resultValue = UcfContext.T2.GetDataTable(esbMsg, keys, values);
                    

                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                finally
                {
                    UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
                }
            }

            return resultValue;
       }


        #endregion


       #region 获取板块商品购物车----根据板块获取商品ID列表

       /// <summary>
       /// Fetches the goods list of the plate sectorId synchronously. Returns the raw table, or
       /// null when disconnected or on failure.
       /// </summary>
       public static DataTable GetSystemPlateStockList(string sectorId)
       {
           DataTable resultValue = null;
           if (UcfContext.T2.Connected)
           {
               IT2ESBMessage esbMsg = null;

               int functionID = 315059;

               List<string> keys = new List<string>() { "sectorId" };

               List<object> values = new List<object>() { sectorId };

               try
               {
                   esbMsg = UcfContext.T2.GetT2Esbmsg(functionID, -1, -1, -1, -1);
                   esbMsg.SystemNo = 2;
                   string logContent = TradeHelper.GetTradeInfoStr(functionID, "获取板块商品列表", keys, values);
                   UcfContext.LogInfo(logContent);
                   resultValue = UcfContext.T2.GetDataTable(esbMsg, keys, values);


               }
               catch (T2Exception ex)
               {
                   UcfContext.LogError(ex.ToString());
               }
               catch (Exception ex)
               {
                   UcfContext.LogError(ex.ToString());
               }
               finally
               {
                   UcfContext.T2.ReleaseT2Esbmsg(esbMsg);
               }
           }

           return resultValue;
       }
        #endregion

    }
}
