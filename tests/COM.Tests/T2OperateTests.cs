/*
 * Tests T2Operate and LoginBiz against the T2Backend double from Support. Each test logs in
 * through LoggedIn, registers canned answers per function id, and calls the operations. It then
 * checks both the returned tables or flags and the request fields the backend recorded, often read
 * in the order of the function file's fields. Asynchronous calls are awaited through Callback.
 * Detaching the backend or removing GlobalData entries reaches the false and null branches.
 * GlobalData is static, so LoggedIn resets every value the requests read before each test.
 */
using COM.Model;
using COM.T2;
using COM.XmlOperate;
using HSUCF.Communication;
using HSUCF.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using static COM.Tests.Support;

namespace COM.Tests
{
    public class T2OperateTests
    {
        /// <summary>
        /// Sets up a logged-in session in GlobalData. A root login is user "100" with an empty
        /// trade user account. A non-root login is user "101" under root "100" with account "tacc",
        /// so tests can tell which id each request sends. MarketDic maps 11112 to M2, and T1 is the
        /// only trade account, in M2.
        /// </summary>
        private static T2Backend LoggedIn(bool root)
        {
            var backend = Backend();
            GlobalData.UserId = root ? "100" : "101";
            GlobalData.RootUserId = "100";
            GlobalData.RootOperator = root;
            GlobalData.Token = "TK";
            GlobalData.Session = "S1";
            GlobalData.Account = "acc";
            GlobalData.TradeUserAccount = root ? "" : "tacc";
            GlobalData.ClientIP = "127.0.0.1";
            GlobalData.MarketId = "M2";
            GlobalData.MarketDic.Clear();
            GlobalData.MarketDic.Add(11112, "M2");
            GlobalData.LstTradeAccout.Clear();
            GlobalData.LstTradeAccout.Add(new TradeAccountModel { TradeAccount = "T1", MarketID = "M2" });
            return backend;
        }

        /// <summary>
        /// Reads one column as strings, so returned or unpacked rows compare as a plain array.
        /// </summary>
        private static string[] Column(DataTable table, string name)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
        }

        [Fact]
        public void AccountsAndMarkets()
        {
            var backend = LoggedIn(true);
            // Two accounts in different markets. The first must become LstTradeAccout[0], and the
            // second must be found through its market M1.
            backend.Answer(T2FuncPara.QueryOperatorList,
                Row("user_id", "101", "trade_account", "T7", "account_property", "1", "market_id", "M2", "settlement_account", "B1"),
                Row("user_id", "102", "trade_account", "T8", "account_property", "2", "market_id", "M1", "settlement_account", "B2"));
            backend.Answer(306027, Row("cellPhone", "138", "personAddr", "addr"));
            backend.Answer(80051163, Row("user_type", "1"));
            backend.Answer(T2FuncPara.GetMarketInfo, Row("market_id", "M2"));
            backend.Answer(305574, Row("market_status", "open"));
            // GetTradeDate is expected to cut the returned date-time text down to its eight-digit
            // date.
            backend.Answer(T2FuncPara.GetTradeDate, Row("result", "2026-12-14 09:00:00"));
            backend.Answer(306192, Row("menu_id", "7"));

            Assert.True(T2Operate.GetOperatorList());
            var account = GlobalData.LstTradeAccout[0];
            Assert.Equal(new[] { "101", "T7", "1", "M2", "B1" }, new[] { account.UserID, account.TradeAccount, account.Prop, account.MarketID, account.SettlementAccount });
            Assert.Equal("T8", GlobalData.GetMarketTradeAccount("M1").Single().TradeAccount);
            // A root operator queries the operator list with its own id.
            Assert.Equal("100", backend.Sent(T2FuncPara.QueryOperatorList)["user_id"]);
            // 11112 maps to M2 in MarketDic, so switching to it sets MarketId to M2.
            T2Operate.SwitchTradeAccount(11112);
            Assert.Equal("M2", GlobalData.MarketId);
            // GetIsOperator is expected to copy cellPhone and personAddr from its answer into
            // GlobalData as a side effect.
            Assert.NotNull(T2Operate.GetIsOperator());
            Assert.Equal(new[] { "138", "addr" }, new[] { GlobalData.cellPhone, GlobalData.personAddr });
            Assert.True(T2Operate.GetSellerMenu());
            Assert.Equal("M2", T2Operate.GetMarketInfo(null).Rows[0]["market_id"]);
            // GetTradeStatus answers only through the callback, which Callback waits for up to
            // five seconds.
            Assert.Equal("open", Callback(cb => T2Operate.GetTradeStatus("M2", cb)).Rows[0]["market_status"]);
            Assert.Equal("20261214", T2Operate.GetTradeDate());
            Assert.Equal("M2", backend.Sent(T2FuncPara.GetTradeDate)["market_id"]);
            Assert.Equal("7", T2Operate.GetMenuList().Rows[0]["menu_id"]);
            // The menu request carries the session set in LoggedIn.
            Assert.Equal("S1", backend.Sent(306192)["session_id"]);
        }

        [Fact]
        public void AccountBranches()
        {
            var backend = LoggedIn(true);
            // An error answer gives false and leaves the account list empty. So the T1 entry that
            // LoggedIn added is cleared even when the query fails.
            backend.AnswerError(T2FuncPara.QueryOperatorList, "[1][busy][]");
            Assert.False(T2Operate.GetOperatorList());
            Assert.Empty(GlobalData.LstTradeAccout);

            // 11115 is not in MarketDic, so MarketId becomes an empty string instead of keeping
            // M2.
            T2Operate.SwitchTradeAccount(11115);
            Assert.Equal("", GlobalData.MarketId);

            // user_type "2" gives false, whereas "1" gave true in AccountsAndMarkets.
            backend.Answer(80051163, Row("user_type", "2"));
            Assert.False(T2Operate.GetSellerMenu());

            // With no back end attached, GetTradeStatus returns false, so a null callback is
            // passed.
            T2Backend.Detach();
            Assert.False(T2Operate.GetTradeStatus("M2", null));
        }

        [Fact]
        public void SessionHeartBeatAndExit()
        {
            var backend = LoggedIn(true);
            // Answers with no rows are enough here. The tests only need a non-null callback table
            // and the recorded requests.
            backend.Answer(T2FuncPara.HeartBeat);
            backend.Answer(T2FuncPara.UpdateSession);
            backend.Answer(T2FuncPara.Exit);

            Assert.NotNull(Callback(cb => T2Operate.LoginUserHeartBeat(cb)));
            Assert.NotNull(Callback(cb => T2Operate.UpdateSession(cb)));
            Assert.True(T2Operate.ExitClient());

            // In function-file order, the heartbeat sends the user id then the token, and the
            // session update sends only the user id.
            Assert.Equal(new object[] { "100", "TK" }, backend.SentInFileOrder(T2FuncPara.HeartBeat));
            Assert.Equal(new object[] { "100" }, backend.SentInFileOrder(T2FuncPara.UpdateSession));
            Assert.Equal(new object[] { "acc", "127.0.0.1", "7", "100" }, backend.SentInFileOrder(T2FuncPara.Exit));
            // Detaching the backend makes ExitClient return false.
            T2Backend.Detach();
            Assert.False(T2Operate.ExitClient());
        }

        [Fact]
        public void NoticesAndMessages()
        {
            var backend = LoggedIn(true);
            // The notice page arrives as a total plus a packed items buffer. GetNotice is expected
            // to unpack items into its rows and pass total_item back through the ref argument.
            backend.Answer(T2FuncPara.GetNotice, Row("total_item", 12, "items", Packed(new[] { "notice_code", "notice_title" }, "N1", "t1", "N2", "t2")));
            backend.Answer(T2FuncPara.GetNoticeInfoByCode, Row("notice_code", "N1", "content", "c1"));
            backend.Answer(T2FuncPara.GetNoticeInfoList, Row("notice_code", "N3"));
            backend.Answer(313940, Row("notice_code", "N4"));
            backend.Answer(T2FuncPara.GetGenInfoList, Row("info", "g"));
            backend.Answer(T2FuncPara.ModifyNotice);
            backend.Answer(313939);

            int total = 0;
            Assert.Equal(new[] { "N1", "N2" }, Column(T2Operate.GetNotice(1, 10, 2, ref total), "notice_code"));
            Assert.Equal(12, total);
            // The three paging arguments are sent after the user id, in the order they were
            // passed.
            Assert.Equal(new object[] { "100", 1, 10, 2 }, backend.SentInFileOrder(T2FuncPara.GetNotice));
            Assert.Equal("c1", T2Operate.GetNoticeDetail("N1").Rows[0]["content"]);
            Assert.Equal("N1", Callback(cb => T2Operate.GetNoticeInfoListByCode("N1", cb)).Rows[0]["notice_code"]);
            Assert.Equal("N3", Callback(cb => T2Operate.GetNoticeInfoList("0", "1", new List<string> { "M1", "M2" }, cb, 10, 1)).Rows[0]["notice_code"]);
            Assert.Equal("N4", Callback(cb => T2Operate.GetNoticeList("0", cb, 10, 1, "0")).Rows[0]["notice_code"]);
            Assert.Equal("g", Callback(cb => T2Operate.GetGenInfoList("1", cb, 10, 1)).Rows[0]["info"]);
            T2Operate.ModifyNoticeStatusByCode("N1");
            Assert.True(T2Operate.SetReadNotic("N1,N2"));

            // The market list goes out as one packed field, at position 3 between the three text
            // values and the two paging numbers.
            var listed = backend.SentInFileOrder(T2FuncPara.GetNoticeInfoList);
            Assert.Equal(new object[] { "0", "1", "100" }, listed.Take(3));
            Assert.Equal(new[] { "M1", "M2" }, Column(Unpacked(listed[3]), "market_id"));
            Assert.Equal(new object[] { 10, 1 }, listed.Skip(4));
            // Function 313940 sends the user id, read status "0" and GlobalData.GMTDate as
            // create_date.
            Assert.Equal(new object[] { "100", "0", GlobalData.GMTDate }, new[] { "user_id", "read_status", "create_date" }.Select(k => backend.Sent(313940)[k]));
            Assert.Equal(new object[] { "1", "100", 10, 1 }, backend.SentInFileOrder(T2FuncPara.GetGenInfoList));
            // Only the code is passed by the caller. "1" and 20 come from ModifyNoticeStatusByCode
            // itself.
            Assert.Equal(new object[] { "N1", "1", 20 }, backend.SentInFileOrder(T2FuncPara.ModifyNotice));
            // SetReadNotic sends the comma-joined codes unchanged in one field.
            Assert.Equal("N1,N2", backend.Sent(313939)["notices"]);
        }

        [Fact]
        public void NoticeBranches()
        {
            var backend = LoggedIn(true);
            backend.Answer(T2FuncPara.GetNoticeInfoList);
            // An empty market list is sent as an empty string, not as a packed buffer.
            Callback(cb => T2Operate.GetNoticeInfoList("", "", new List<string>(), cb, 10, 1));
            Assert.Equal("", backend.Sent(T2FuncPara.GetNoticeInfoList)["market_id_list"]);

            // An empty items field with a zero total gives a null table. The ref total is still
            // overwritten, from -1 to 0.
            backend.Answer(T2FuncPara.GetNotice, Row("total_item", 0, "items", ""));
            int total = -1;
            Assert.Null(T2Operate.GetNotice(1, 10, 1, ref total));
            Assert.Equal(0, total);

            // With no user id, GetNoticeDetail returns null.
            GlobalData.UserId = "";
            Assert.Null(T2Operate.GetNoticeDetail("N1"));
        }

        [Fact]
        public void SignInAndRiskWarnings()
        {
            // This is a non-root login, yet both requests send "100" first, so these calls use the
            // root id rather than UserId "101".
            var backend = LoggedIn(false);
            backend.Answer(322062, Row("sign_status", "1"));
            backend.Answer(322082, Row("hazard", "0"));

            Assert.Equal("1", Callback(cb => T2Operate.GetSignResult(cb)).Rows[0]["sign_status"]);
            Assert.Equal("0", Callback(cb => T2Operate.GetHazardousPeriodResult(cb)).Rows[0]["hazard"]);

            Assert.Equal(new object[] { "100", "127.0.0.1", 999, 1 }, backend.SentInFileOrder(322062));
            Assert.Equal(new object[] { "100", "pcClient" }, backend.SentInFileOrder(322082));
        }

        [Fact]
        public void Agreements()
        {
            var backend = LoggedIn(true);
            backend.Answer(322067, Row("need_sign", "Y"));
            backend.Answer(322064, Row("success", "true"));
            backend.Answer(306156, Row("agreement", "text"));

            // Callback wraps the whole call, so the boolean result is asserted inside it while the
            // table comes from the callback.
            Assert.Equal("Y", Callback(cb => Assert.True(T2Operate.SignAgreeQuery("Y", cb))).Rows[0]["need_sign"]);
            Assert.Equal("true", Callback(cb => T2Operate.SignProviderAgree("Y", new List<string> { "S1", "S2" }, new List<string> { "C1" }, cb)).Rows[0]["success"]);
            Assert.Equal("text", Callback(cb => Assert.True(T2Operate.GetAgreement(cb))).Rows[0]["agreement"]);

            // For a root operator the first field is empty and the second carries the user id.
            Assert.Equal(new object[] { "", "100", "Y", 999, 1 }, backend.SentInFileOrder(322067));
            var signed = backend.SentInFileOrder(322064);
            Assert.Equal(new object[] { "", "100", "2", "127.0.0.1" }, signed.Take(4));
            // Sign ids and sign-centre ids are sent as two separate packed buffers, one row per
            // id.
            Assert.Equal(new[] { "S1", "S2" }, Column(Unpacked(signed[4]), "sign_id"));
            Assert.Equal(new[] { "C1" }, Column(Unpacked(signed[5]), "sign_center_id"));
            // GetAgreement sends a single field named "1" with the value 1.
            Assert.Equal(1, backend.Sent(306156)["1"]);

            T2Backend.Detach();
            // Detached, SignAgreeQuery returns false.
            Assert.False(T2Operate.SignAgreeQuery("Y", null));
        }

        [Fact]
        public void TradeAccountSignsForItsRootWithoutAgent()
        {
            var backend = LoggedIn(false);
            backend.Answer(322064);
            backend.Answer(322067);

            Callback(cb => T2Operate.SignProviderAgree("N", new List<string>(), new List<string>(), cb));
            Callback(cb => T2Operate.SignAgreeQuery("N", cb));

            // For a non-root login the root id fills the first field and the second stays empty.
            // The mode becomes "1" instead of the root's "2", and the empty id lists are sent as
            // empty strings rather than buffers.
            Assert.Equal(new object[] { "100", "", "1", "127.0.0.1", "", "" }, backend.SentInFileOrder(322064));
            // The agreement query follows the same rule: the root id goes first and the second
            // field is empty.
            Assert.Equal(new object[] { "100", "", "N" }, backend.SentInFileOrder(322067).Take(3));
        }

        [Fact]
        public void GoodsAndPrices()
        {
            var backend = LoggedIn(true);
            backend.Answer(80051099, Row("goods_code", "G1"));
            backend.Answer(80056051, Row("goods_code", "G2", "amount", 30));
            backend.Answer(80056041, Row("price", "9.5"));
            // Two answer rows are expected to fill GlobalData.IPOPrice, with issue_price_t parsed
            // to decimals: "12.5" gives 12.5 and "3" gives 3.
            backend.Answer(305681, Row("goods_code", "G1", "issue_price_t", "12.5"), Row("goods_code", "G2", "issue_price_t", "3"));
            backend.Answer(315257, Row("result", 8));
            backend.Answer(315058, Row("sectorId", "P1"));
            backend.Answer(315059, Row("goods_code", "G3"));

            Assert.Equal("G1", T2Operate.GetGoodsInfo().Rows[0]["goods_code"]);
            Assert.Equal("G2", T2Operate.GetGoodsInfo("G2").Rows[0]["goods_code"]);
            Assert.Equal(30, T2Operate.GetStockAmount("G2").Rows[0]["amount"]);
            Assert.Equal("9.5", T2Operate.GetSalePrice().Rows[0]["price"]);
            Assert.True(LoginBiz.SyncGetIPOInfo("T1", "G1"));
            Assert.Equal(new Dictionary<string, decimal> { { "G1", 12.5m }, { "G2", 3m } }, GlobalData.IPOPrice);
            Assert.Equal(8, T2Operate.GetPostionNumConfig());
            Assert.Equal("P1", T2Operate.GetSystemPlateList().Rows[0]["sectorId"]);
            Assert.Equal("G3", T2Operate.GetSystemPlateStockList("P1").Rows[0]["goods_code"]);

            Assert.Equal("100", backend.Sent(80051099)["user_id"]);
            // Assert.All checks each request recorded for 80056051, however many calls sent one,
            // against the same goods code and fixed values.
            Assert.All(backend.Requests.Where(r => r.FunctionID == 80056051), r =>
                Assert.Equal(new object[] { "G2", "26", 500, 0 }, new[] { "goods_code", "goods_mode", "request_num", "position_int" }.Select(k => r.Fields[k])));
            // The sale-price request takes the user, the only trade account T1 and the current
            // market from GlobalData.
            Assert.Equal(new object[] { "100", "T1", "M2" }, new[] { "trade_user_id", "trade_account", "market_id" }.Select(k => backend.Sent(80056041)[k]));
            Assert.Equal(new object[] { "100", "T1", "G1", "10" }, new[] { "trade_user_id", "trade_account", "goods_code", "goods_mode" }.Select(k => backend.Sent(305681)[k]));
            // The IPO query is expected to go out with system number 2.
            Assert.Equal(2, backend.Requests.Single(r => r.FunctionID == 305681).SystemNo);
            Assert.Equal("M2", backend.Sent(315257)["market_id"]);
            // The plate list names its market field marketId, unlike the market_id used by the
            // other requests.
            Assert.Equal("M2", backend.Sent(315058)["marketId"]);
            Assert.Equal("P1", backend.Sent(315059)["sectorId"]);
        }

        [Fact]
        public void GoodsBranches()
        {
            var backend = LoggedIn(true);
            // With MarketId set to M9, GetSalePrice returns null and sends no request at all.
            GlobalData.MarketId = "M9";
            Assert.Null(T2Operate.GetSalePrice());
            Assert.Empty(backend.Requests);

            // An error answer to the IPO query makes SyncGetIPOInfo return false.
            backend.AnswerError(305681, "[1][busy][]");
            Assert.False(LoginBiz.SyncGetIPOInfo("T1", "G1"));

            // A result of 0 and an answer with no rows both fall back to 5.
            backend.Answer(315257, Row("result", 0));
            Assert.Equal(5, T2Operate.GetPostionNumConfig());
            backend.Answer(315257);
            Assert.Equal(5, T2Operate.GetPostionNumConfig());
        }

        [Fact]
        public void Statements()
        {
            var backend = LoggedIn(false);
            // Statement file names come back as a packed buffer in report_file_list and are
            // unpacked into the returned table.
            byte[] files = Packed(new[] { "file_name" }, "a.pdf", "b.pdf");
            backend.Answer(307339, Row("report_file_list", files));
            backend.Answer(307395, Row("report_file_list", "", "success", "true", "result_msg", ""));

            Assert.Equal(new[] { "a.pdf", "b.pdf" }, Column(T2Operate.GetStatementList(), "file_name"));
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, Column(T2Operate.GetStatementList("20261201"), "file_name"));
            string msg;
            // A success text of "true" gives true.
            Assert.True(T2Operate.ConfirmSettReportList("Y", "20261201", out msg));

            var asked = backend.Requests.Where(r => r.FunctionID == 307339).Select(r => r.Fields).ToList();
            // The first list request has no date. It sends is_confirm "N" with the logged-in id
            // "101" and the current market.
            Assert.Equal(new object[] { "N", "101", "M2" }, new[] { "is_confirm", "user_id", "market_id" }.Select(k => asked[0][k]));
            Assert.Equal("20261201", asked[1]["trade_days"]);
            // The confirmation sends the root id as user_id, and the logged-in user and its trade
            // account as confirm_user_id and confirm_user_account.
            Assert.Equal(new object[] { "Y", "100", "M2", "20261201", "127.0.0.1", "101", "tacc" },
                new[] { "is_confirm", "user_id", "market_id", "trade_days", "ip_address", "confirm_user_id", "confirm_user_account" }.Select(k => backend.Sent(307395)[k]));

            // A success of "false" gives false, and result_msg is passed back unchanged through
            // msg.
            backend.Answer(307395, Row("report_file_list", "", "success", "false", "result_msg", "已确认"));
            Assert.False(T2Operate.ConfirmSettReportList("Y", "20261201", out msg));
            Assert.Equal("已确认", msg);

            // With MarketDic cleared, both the dated statement list and the confirmation fail.
            GlobalData.MarketDic.Clear();
            Assert.Null(T2Operate.GetStatementList("20261201"));
            Assert.False(T2Operate.ConfirmSettReportList("Y", "20261201", out msg));
        }

        [Fact]
        public void RegistrationAndPassword()
        {
            var backend = LoggedIn(true);
            backend.Answer(314308, Row("result", "sent"));
            backend.Answer(306118, Row("result", "registered"));
            backend.Answer(314309, Row("result", "reset"));

            // Each of these calls returns true once sent, and its callback delivers the answer
            // table.
            Assert.Equal("sent", Callback(cb => Assert.True(T2Operate.GetRegistorCheckCode("138", cb))).Rows[0]["result"]);
            Assert.Equal("registered", Callback(cb => Assert.True(T2Operate.RegistorSys("acc", "张三", "pw", "1", "110", "100000", "138", "a@b", "8421", cb))).Rows[0]["result"]);
            Assert.Equal("sent", Callback(cb => Assert.True(T2Operate.GetForgetPWDCheckcode("acc", "138", cb))).Rows[0]["result"]);
            Assert.Equal("reset", Callback(cb => Assert.True(T2Operate.ResetPwd("acc", "8421", cb))).Rows[0]["result"]);

            var codes = backend.Requests.Where(r => r.FunctionID == 314308).Select(r => r.Fields).ToList();
            // One function, 314308, serves both check-code requests; the type field tells them
            // apart. The registration request uses the contact field names, and the
            // forgotten-password request uses account and cellPhone.
            Assert.Equal(new object[] { "reg_mobile", "sms", "138" }, new[] { "type", "send_type", "send_contact_str" }.Select(k => codes[0][k]));
            Assert.Equal(new object[] { "sms", "acc", "138", "forgetLoginPwd" }, new[] { "send_type", "account", "cellPhone", "type" }.Select(k => codes[1][k]));
            var registered = backend.Sent(306118);
            // Registration sends a single jsonObject field. It holds the arguments under named
            // keys alongside fixed form values.
            Assert.Equal(new[] { "jsonObject" }, registered.Keys);
            Assert.Equal("{\"formCode\":\"BASIC_MCHT_USER_FORM\",\"status\":\"3\",\"bizType\":\"userReg\",\"exchangeId\":\"0\",\"account\":\"acc\",\"partFullName\":\"张三\",\"password\":\"pw\","
                + "\"certType\":\"1\",\"certNo\":\"110\",\"perZipcode\":\"100000\",\"cellPhone\":\"138\",\"perEmail\":\"a@b\",\"regChkCode\":\"8421\",\"partCategories1\":\"mchtType02\"}", registered["jsonObject"]);
            Assert.Equal(new object[] { "password", "8421", "acc" }, new[] { "pwd_type", "auth_code", "user_account" }.Select(k => backend.Sent(314309)[k]));

            T2Backend.Detach();
            // Detached, ResetPwd returns false.
            Assert.False(T2Operate.ResetPwd("acc", "8421", null));
        }

        [Fact]
        public void SendingAndErrors()
        {
            var backend = LoggedIn(true);
            backend.Answer(900001, Row("value", "v"));
            var keys = new List<string> { "k" };
            var values = new List<object> { "x" };

            T2Exception error = null;
            string info = "";
            // Both send paths pair keys with values by position and leave error null on success.
            Assert.Equal("v", Callback(cb => T2Operate.AsyncSendT2(900001, "test", keys, values, cb, ref error)).Rows[0]["value"]);
            Assert.Equal("v", T2Operate.SyncSendT2(900001, "test", keys, values, ref error, ref info).Rows[0]["value"]);
            Assert.Null(error);
            Assert.All(backend.Requests, r => Assert.Equal("x", r.Fields["k"]));
            Assert.Equal(new[] { "a", "b" }, Column(T2Operate.GetDtFromByteArray(Packed(new[] { "f" }, "a", "b")), "f"));
            // GetJsonObject writes every value as a JSON string: 1 becomes "1", and embedded
            // quotes are escaped.
            Assert.Equal("{\"a\":\"1\",\"b\":\"say \\\"hi\\\"\"}", T2Operate.GetJsonObject(new List<string> { "a", "b" }, new List<object> { 1, "say \"hi\"" }));
        }

        [Fact]
        public void ErrorsGiveTheirTextPart()
        {
            var backend = LoggedIn(true);
            // The error text has three bracketed parts. info must get only the middle part, while
            // error keeps the whole text.
            backend.AnswerError(900002, "[-61][余额不足][detail]");
            T2Exception error = null;
            string info = "";

            Assert.Null(T2Operate.SyncSendT2(900002, "test", new List<string>(), new List<object>(), ref error, ref info));
            Assert.Equal("[-61][余额不足][detail]", error.ErrorInfo);
            Assert.Equal("余额不足", info);
            // On error the asynchronous path hands the callback a null table.
            Assert.Null(Callback(cb => T2Operate.AsyncSendT2(900002, "test", new List<string>(), new List<object>(), cb, ref error)));
            // More keys than values throws ArgumentException.
            Assert.Throws<ArgumentException>(() => T2Operate.GetJsonObject(new List<string> { "a" }, new List<object>()));
        }

        [Fact]
        public void DatesBecomeNumbers()
        {
            // The time of day is dropped, and the date becomes its yyyyMMdd digits as an int.
            Assert.Equal(20261214, T2Operate.DateTime2Int(new DateTime(2026, 12, 14, 9, 30, 0)));
            // With 1m as the second argument, the decimal form gives the same digits.
            Assert.Equal(20261214m, T2Operate.DateTime2Decimal(new DateTime(2026, 12, 14), 1m));
        }
    }
}
