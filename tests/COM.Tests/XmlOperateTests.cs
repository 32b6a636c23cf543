/*
 * xUnit tests for the XML persistence helpers. The pre-order tests first rewrite the user-account
 * file through Support and set GlobalData.UserId. They then drive SpotSaleXmlHelper through load,
 * edit, save and reload, and inspect both the cached lists and the file itself. The last two tests
 * read the T2 function file and the trade dictionary from Config/sys, then check lookups that hit,
 * miss or repeat.
 */
using COM.Model;
using COM.Model.TradeModel;
using COM.XmlOperate;
using System.Linq;
using System.Xml;
using Xunit;

namespace COM.Tests
{
    public class XmlOperateTests
    {
        /// <summary>
        /// Each field gets a distinct value, so a round trip that drops or swaps a field fails the
        /// comparison in the first test.
        /// </summary>
        private static HangPreBuyModel Order(string code)
        {
            return new HangPreBuyModel { IsNoName = true, StockCode = code, StockName = "名称" + code, TradeAccount = "T1", OrderAmount = 10, OrderPrice = 12.5m, JqNoInfo = "J1", JqNumInfo = "3", MarkOrTransfer = "0" };
        }

        [Fact]
        public void PreOrdersAreSavedForTheUserAndReadBack()
        {
            Support.WriteUserAccounts("<OperatorList />");
            GlobalData.UserId = "u1";
            SpotSaleXmlHelper.LoadPreXml();
            var orders = SpotSaleXmlHelper.GetPreLst("buy");
            // Getting the same instance twice shows GetPreLst returns the cached list itself, so
            // adding to it changes what SavePreXml writes.
            Assert.Same(orders, SpotSaleXmlHelper.GetPreLst("buy"));
            orders.Add(Order("600001"));

            SpotSaleXmlHelper.SavePreXml();
            SpotSaleXmlHelper.LoadPreXml();

            var read = Assert.Single(SpotSaleXmlHelper.GetPreLst("buy"));
            // After the reload the list is a new object, so the single order was read from the
            // file and not left over in the cache.
            Assert.NotSame(orders, SpotSaleXmlHelper.GetPreLst("buy"));
            Assert.Equal(new object[] { true, "600001", "名称600001", "T1", 10, 12.5m, "J1", "3", "0" },
                new object[] { read.IsNoName, read.StockCode, read.StockName, read.TradeAccount, read.OrderAmount, read.OrderPrice, read.JqNoInfo, read.JqNumInfo, read.MarkOrTransfer });
        }

        [Fact]
        public void SavingReplacesOnlyThisUsersOrders()
        {
            // The existing Operator element is checked after the saves, which shows SavePreXml
            // edits the file instead of replacing its contents.
            Support.WriteUserAccounts("<OperatorList><Operator Account=\"a\" /></OperatorList>");
            GlobalData.UserId = "u1";
            SpotSaleXmlHelper.LoadPreXml();
            SpotSaleXmlHelper.GetPreLst("buy").Add(Order("1"));
            SpotSaleXmlHelper.SavePreXml();
            GlobalData.UserId = "u2";
            SpotSaleXmlHelper.LoadPreXml();
            SpotSaleXmlHelper.GetPreLst("sell").Add(Order("2"));
            SpotSaleXmlHelper.SavePreXml();
            GlobalData.UserId = "u1";
            SpotSaleXmlHelper.LoadPreXml();
            SpotSaleXmlHelper.GetPreLst("buy").Clear();
            SpotSaleXmlHelper.GetPreLst("buy").Add(Order("3"));
            SpotSaleXmlHelper.SavePreXml();

            var doc = new XmlDocument();
            doc.Load(Support.UserAccountPath);
            Assert.NotNull(doc.SelectSingleNode("OperatorList/Operator[@Account='a']"));
            // Two PreOrder nodes are expected: u1's order "3", which replaced its earlier "1", and
            // u2's order "2".
            Assert.Equal(2, doc.SelectNodes("OperatorList/PreOrders/PreOrder").Count);
            Assert.Equal("3", Assert.Single(SpotSaleXmlHelper.GetPreLst("buy")).StockCode);
            GlobalData.UserId = "u2";
            SpotSaleXmlHelper.LoadPreXml();
            Assert.Equal("2", Assert.Single(SpotSaleXmlHelper.GetPreLst("sell")).StockCode);
            // Orders are kept per list name, so u2's sell order does not appear under buy.
            Assert.Empty(SpotSaleXmlHelper.GetPreLst("buy"));
        }

        [Fact]
        public void PreOrdersNeedAUserAndAFile()
        {
            Support.WriteUserAccounts("<OperatorList />");
            // With an empty user id, the save leaves the file text exactly as it was written.
            GlobalData.UserId = "";
            SpotSaleXmlHelper.GetPreLst("buy").Add(Order("1"));
            SpotSaleXmlHelper.SavePreXml();
            Assert.Equal("<OperatorList />", System.IO.File.ReadAllText(Support.UserAccountPath));

            GlobalData.UserId = "u1";
            // Without a file, saving does not create one and loading gives an empty list.
            System.IO.File.Delete(Support.UserAccountPath);
            SpotSaleXmlHelper.SavePreXml();
            SpotSaleXmlHelper.LoadPreXml();
            Assert.Empty(SpotSaleXmlHelper.GetPreLst("buy"));
            Assert.False(System.IO.File.Exists(Support.UserAccountPath));
        }

        [Fact]
        public void FunctionFileGivesNumbersAndFieldsInOrder()
        {
            T2FuncPara.ReadT2Para(@"Config\sys\T2FunctionID.xml");

            Assert.Equal(new[] { 331201, 331202, 331205, 331212 }, new[] { T2FuncPara.Login, T2FuncPara.Exit, T2FuncPara.QueryOperatorList, T2FuncPara.GetTradeDate });
            Assert.Equal(new[] { "account", "password", "ip_address", "exchange_id", "biz_type", "op_entrust_way", "check_code", "token" }, T2FuncPara.GetT2Para(T2FuncPara.Login));
            Assert.Equal(new[] { "user_id", "biz_type" }, T2FuncPara.GetT2Para(322082));
            // An unknown function number gives an empty field list rather than an error.
            Assert.Empty(T2FuncPara.GetT2Para(999999));
            // The seven-digit id 1332100 is expected to map to 332100, while the six-digit 331201
            // comes back unchanged.
            Assert.Equal(332100, T2FuncPara.GetT2FunctionID(1332100));
            Assert.Equal(331201, T2FuncPara.GetT2FunctionID(331201));
        }

        [Fact]
        public void DictionaryGivesTheFirstMatchingText()
        {
            TradeKeyValues.LoadTradeKeyValuesFromXml("Config/sys/TradeKeyValues.xml");
            // This adds a second entry for a key the file already defines. The lookup below still
            // returns the file's text, so the first match wins.
            TradeKeyValues.Add2Ex(new TradeKeyValueModel { Name = "entrust_bs", Key = "1", Value = "later" });
            TradeKeyValues.Add2Ex(new TradeKeyValueModel { Name = "added", Key = "x", Value = "X" });

            Assert.Equal("买入", TradeKeyValues.GetDictionValue("entrust_bs", "1"));
            Assert.Equal("卖出", TradeKeyValues.GetDictionValue("entrust_bs", "2"));
            Assert.Equal("X", TradeKeyValues.GetDictionValue("added", "x"));
            // A key with no entry gives an empty string rather than null.
            Assert.Equal("", TradeKeyValues.GetDictionValue("entrust_bs", "9"));
        }
    }
}
