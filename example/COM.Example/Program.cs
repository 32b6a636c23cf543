/*
 * Runs the client's start-up path from the command line. It loads the T2 function numbers and
 * trade dictionaries, then registers answers for the check-code, login and operator-list
 * functions. It logs in with the given account and password, lists the trade accounts, then saves
 * and reloads one pre-set buy order and prints it. The order matters: the handlers must be
 * attached before any T2 call, and the order uses the first trade account loaded. Exit code 2
 * means missing arguments, 1 a refused login and 0 success.
 */
using COM.Model;
using COM.Model.TradeModel;
using COM.T2;
using COM.XmlOperate;
using HSUCF.Communication;
using HSUCF.Service;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace COM.Example
{
    /// <summary>
    /// Start-up as the client does it, against the back-end stand-in, which this example plays:
    /// it knows one account, the one given on the command line.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The pairs alternate name, value, name, value. A repeated name throws, because
        /// Dictionary.Add rejects duplicate keys.
        /// </summary>
        private static Dictionary<string, object> Row(params object[] pairs)
        {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                row.Add((string)pairs[i], pairs[i + 1]);
            }
            return row;
        }

        private static void PlayBackEnd(string account, string password)
        {
            const string checkCode = "2718";
            IT2Packer markets = UcfContext.T2.GetT2Packer();
            markets.BeginPack();
            markets.AddField("market_id", T2PackerFieldType.PT_STR, 255, 0);
            markets.AddField("trade_model_code", T2PackerFieldType.PT_STR, 255, 0);
            // Values fill the rows field by field, so these four make two rows: (1001, 26) and
            // (1002, 8). The packed bytes go into the login reply as a raw field.
            foreach (string value in new[] { "1001", "26", "1002", "8" })
            {
                markets.AddValue(value);
            }
            markets.EndPack();

            var backend = new T2Backend();
            backend.On(314322, r => new[] { Row("check_code", checkCode) });
            backend.On(T2FuncPara.Login, r =>
            {
                // All three must match: the account and password given to this method, and the
                // check code served by 314322.
                bool known = account.Equals(r.Fields["account"]) && password.Equals(r.Fields["password"]) && checkCode.Equals(r.Fields["check_code"]);
                return new[] { known
                    ? Row("market_codes", markets.PackerBuffer, "user_id", "10001", "root_user_id", "10001", "is_success", "1", "login_pwd", "", "session_id", "S1",
                        "user_token", "T1", "middle_man", "", "account", account, "root_user_account", account, "part_full_name", "示例会员")
                    : Row("is_success", "0", "error_msg", "账号或密码错误") };
            });
            // Echoes the requester's user_id and answers with two trade accounts, the account plus
            // "01" and "02", one in each packed market.
            backend.On(T2FuncPara.QueryOperatorList, r => new[]
            {
                Row("user_id", r.Fields["user_id"], "trade_account", account + "01", "account_property", "1", "market_id", "1001", "settlement_account", "6200001"),
                Row("user_id", r.Fields["user_id"], "trade_account", account + "02", "account_property", "1", "market_id", "1002", "settlement_account", "6200002")
            });
            // Comes after every On call, so all three handlers are in place before it.
            backend.Attach();
        }

        private static int Main(string[] args)
        {
            // UTF-8 without a byte-order mark, so the Chinese output prints and no stray bytes
            // lead the output.
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length < 2)
            {
                Console.WriteLine("usage: mono COM.Example.exe ACCOUNT PASSWORD");
                return 2;
            }
            T2FuncPara.ReadT2Para(@"Config\sys\T2FunctionID.xml");
            TradeKeyValues.LoadTradeKeyValuesFromXml(@"Config\sys\TradeKeyValues.xml");
            // Must run before the first T2 call below, so the handlers are attached when the
            // check-code request goes out.
            PlayBackEnd(args[0], args[1]);

            string checkCode = LoginBiz.SynGetLoginCheckCode(args[0]);
            string result;
            // The device name given is the account followed by "pcClient". The result text is
            // printed whether or not the login succeeded.
            bool loggedIn = T2Operate.CheckLogin(args[0], args[1], checkCode, args[0] + "pcClient", out result);
            Console.WriteLine("登录：" + result);
            if (!loggedIn)
            {
                return 1;
            }

            T2Operate.GetOperatorList();
            foreach (TradeAccountModel account in GlobalData.LstTradeAccout)
            {
                Console.WriteLine("交易账户：" + account.TradeAccount + "（市场 " + account.MarketID + "）");
            }

            // Indexing [0] requires at least one trade account from GetOperatorList; an empty list
            // throws ArgumentOutOfRangeException.
            SpotSaleXmlHelper.GetPreLst("buy").Add(new HangPreBuyModel
            {
                StockCode = "600001", StockName = "示例商品", TradeAccount = GlobalData.LstTradeAccout[0].TradeAccount,
                OrderAmount = 10, OrderPrice = 12.5m, MarkOrTransfer = "0"
            });
            SpotSaleXmlHelper.SavePreXml();
            // The loop below runs after both the save and the reload, so it lists whatever
            // GetPreLst("buy") holds after reloading.
            SpotSaleXmlHelper.LoadPreXml();
            foreach (HangPreBuyModel order in SpotSaleXmlHelper.GetPreLst("buy"))
            {
                Console.WriteLine("预约" + TradeKeyValues.GetDictionValue("entrust_bs", "1") + "：" + order.StockCode + " " + order.StockName + " "
                    + order.OrderAmount + " 批 @ " + order.OrderPrice + "（" + order.TradeAccount + "）");
            }
            return 0;
        }
    }
}
