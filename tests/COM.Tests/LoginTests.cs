using COM.Model;
using COM.T2;
using COM.XmlOperate;
using HSUCF.Service;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Xunit;

namespace COM.Tests
{
    public class LoginTests
    {
        private static Dictionary<string, object> LoginRow(string userId, string rootUserId)
        {
            // The market rows pair M1 with "26,3", M2 with "8" and M3 with "5". The test expects
            // all three in MarketList but only M1 and M2 in MarketDic.
            byte[] markets = Support.Packed(new[] { "market_id", "trade_model_code" }, "M1", "26,3", "M2", "8", "M3", "5");
            return Support.Row("market_codes", markets, "user_id", userId, "root_user_id", rootUserId, "is_success", "1", "error_msg", "",
                "login_pwd", "secret", "session_id", "S1", "user_token", "TK", "middle_man", "mm",
                "account", "acc", "root_user_account", "root", "part_full_name", "张三");
        }

        private static XmlElement[] Operators()
        {
            var doc = new XmlDocument();
            doc.Load(Support.UserAccountPath);
            return doc.SelectNodes("OperatorList/Operator").Cast<XmlElement>().ToArray();
        }

        [Fact]
        public void CheckCodeComesBackSyncAndAsync()
        {
            var backend = Support.Backend();
            backend.Answer(314322, Support.Row("check_code", "8421"));

            Assert.Equal("8421", LoginBiz.SynGetLoginCheckCode("tok"));
            // The token sent is the given token with "pcClient" appended.
            Assert.Equal("tokpcClient", backend.Sent(314322)["token"]);
            DataTable table = Support.Callback(cb => Assert.True(LoginBiz.GetLoginCheckCode("tok", cb)));
            Assert.Equal("8421", table.Rows[0]["check_code"]);
            // An empty token with no callback makes the call return false.
            Assert.False(LoginBiz.GetLoginCheckCode("", null));
        }

        [Fact]
        public void RootAccountLogsInAndIsListed()
        {
            var backend = Support.Backend();
            // The list starts with only a PreOrders node, so the login must add a new Operator
            // entry.
            Support.WriteUserAccounts("<OperatorList><PreOrders /></OperatorList>");
            GlobalData.ClientIP = "127.0.0.1";
            backend.Answer(T2FuncPara.Login, LoginRow("100", "100"));

            string result;
            // The trailing spaces of the account are trimmed before sending, as the request fields
            // below show.
            Assert.True(T2Operate.CheckLogin("acc  ", "pw", "8421", "tk", out result));

            Assert.Equal("登录成功", result);
            // Only one request is sent, and it goes to system number 2.
            Assert.Equal(2, backend.Requests.Single().SystemNo);
            // The fields are expected in this order: account, password, client IP, "0",
            // "pcClient", "7", check code and token.
            Assert.Equal(new object[] { "acc", "pw", "127.0.0.1", "0", "pcClient", "7", "8421", "tk" }, backend.SentInFileOrder(T2FuncPara.Login));
            Assert.Equal(new Dictionary<int, string> { { 11115, "M1" }, { 11112, "M2" } }, GlobalData.MarketDic);
            Assert.Equal(new[] { "M1", "M2", "M3" }, GlobalData.MarketList);
            Assert.True(GlobalData.RootOperator);
            // For a root account, the holder name and root user id both equal the user id, and the
            // trade user account stays empty.
            Assert.Equal(new[] { "100", "100", "100", "secret", "S1", "TK", "mm", "acc", "", "张三" },
                new[] { GlobalData.UserId, GlobalData.holderName, GlobalData.RootUserId, GlobalData.SecretPwd, GlobalData.Session, GlobalData.Token, GlobalData.MiddleMan, GlobalData.Account, GlobalData.TradeUserAccount, GlobalData.UserFullName });
            var op = Assert.Single(Operators());
            // The saved Token is the account followed by "pcClient", and DisplayName is the
            // account with the full name in 【】 brackets.
            Assert.Equal(new[] { "acc", "pw", "accpcClient", "acc【张三】" }, new[] { op.GetAttribute("Account"), op.GetAttribute("Password"), op.GetAttribute("Token"), op.GetAttribute("DisplayName") });
            // Adding the operator keeps the file's other nodes.
            Assert.NotNull(op.OwnerDocument.SelectSingleNode("OperatorList/PreOrders"));
        }

        [Fact]
        public void TradeAccountLogsInUnderItsRootAccount()
        {
            var backend = Support.Backend();
            // The root account already has an entry, which the login must update in place rather
            // than add again.
            Support.WriteUserAccounts("<OperatorList><Operator Account=\"other\" /><Operator Account=\"root\" Password=\"old\" /></OperatorList>");
            backend.Answer(T2FuncPara.Login, LoginRow("101", "100"));

            string result;
            Assert.True(T2Operate.CheckLogin("acc", "new", "", "", out result));

            Assert.False(GlobalData.RootOperator);
            // Account takes root_user_account, and the account typed in becomes TradeUserAccount.
            Assert.Equal(new[] { "root", "acc" }, new[] { GlobalData.Account, GlobalData.TradeUserAccount });
            var ops = Operators();
            // No entry is added and the order is kept; the root's entry takes the new password and
            // a display name built from the root account.
            Assert.Equal(new[] { "other", "root" }, ops.Select(o => o.GetAttribute("Account")));
            Assert.Equal(new[] { "new", "root【张三】" }, new[] { ops[1].GetAttribute("Password"), ops[1].GetAttribute("DisplayName") });
        }

        [Fact]
        public void FailedLoginsSayWhy()
        {
            var backend = Support.Backend();
            string result;

            // is_success "0" gives the generic failure text.
            backend.Answer(T2FuncPara.Login, Support.Row("user_id", "1", "root_user_id", "1", "is_success", "0"));
            Assert.False(T2Operate.CheckLogin("acc", "pw", "", "", out result));
            Assert.Equal("登录失败", result);

            // With is_success "1" but an error_msg and no user ids, the login fails and error_msg
            // becomes the result.
            backend.Answer(T2FuncPara.Login, Support.Row("is_success", "1", "error_msg", "密码错误"));
            Assert.False(T2Operate.CheckLogin("acc", "pw", "", "", out result));
            Assert.Equal("密码错误", result);

            // An answer with no rows gives EirtConfig.T2ReturnNull.
            backend.Answer(T2FuncPara.Login);
            Assert.False(T2Operate.CheckLogin("acc", "pw", "", "", out result));
            Assert.Equal(EirtConfig.T2ReturnNull, result);

            // The error info of a T2 error answer is returned unchanged.
            backend.AnswerError(T2FuncPara.Login, "[-51][账户冻结][acc]");
            Assert.False(T2Operate.CheckLogin("acc", "pw", "", "", out result));
            Assert.Equal("[-51][账户冻结][acc]", result);

            // With no back end attached, the result is EirtConfig.T2Disconnect.
            T2Backend.Detach();
            Assert.False(T2Operate.CheckLogin("acc", "pw", "", "", out result));
            Assert.Equal(EirtConfig.T2Disconnect, result);
        }
    }
}
