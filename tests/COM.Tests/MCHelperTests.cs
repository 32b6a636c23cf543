/*
 * Tests MCHelper's message-centre subscriptions against a MessageCentre test double. Each test
 * subscribes through the shared Subscribe helper, publishes rows on the double, and checks either
 * what reached the callback or what subscription the double recorded. MCHelper keeps its cached
 * subscribers in statics, and the tests also set GlobalData, so the constructor cancels every
 * topic, attaches a fresh centre and sets the user id before each test. Tests that depend on
 * markets or trade accounts fill those GlobalData parts themselves.
 */
using COM.Model;
using COM.T2;
using HSUCF.Communication;
using HSUCF.Service;
using System.Collections.Generic;
using System.Data;
using Xunit;
using static COM.Tests.Support;

namespace COM.Tests
{
    public class MCHelperTests
    {
        /// <summary>
        /// Tables the subscriber callback has converted, in arrival order. The tests count them to
        /// prove which publications were delivered and which were dropped.
        /// </summary>
        private readonly List<DataTable> received = new List<DataTable>();

        private readonly MessageCentre centre = new MessageCentre();

        public MCHelperTests()
        {
            // Clears subscribers cached by an earlier test. Without it, Subscribe could return a
            // cached subscriber instead of subscribing on this test's centre, as
            // SubscribersAreCachedUntilCancelled shows happens until a topic is cancelled.
            MCHelper.CancelAllTopic();
            centre.Attach();
            // "100" is the user the entrust-status pushes must match. The row published for "200"
            // has to be dropped.
            GlobalData.UserId = "100";
        }

        private IMC2Subscriber Subscribe(string topic)
        {
            // Gives null when the subscribe fails, either because the topic was refused or because
            // no centre is attached. The callback checks that it got its own topic and stores the
            // table GetPublishedMsg builds from the raw push.
            return MCHelper.InitMCSubscriber(topic, (id, data, append) =>
            {
                Assert.Equal(topic, append.TopicName);
                received.Add(MCHelper.GetPublishedMsg(id, data, append));
            });
        }

        [Fact]
        public void EntrustStatusIsPushedToThisUser()
        {
            Assert.NotNull(Subscribe("exchange.uft.entrust.status"));

            // Only the first row is for this user. The second, for "200", must not reach the
            // callback, and market_id is not among the two columns kept.
            centre.Publish("exchange.uft.entrust.status", Row("user_id", "100", "entrust_no", "E1", "withdraw_no", "W1", "market_id", "M2"));
            centre.Publish("exchange.uft.entrust.status", Row("user_id", "200", "entrust_no", "E2", "withdraw_no", "W2"));

            DataTable table = Assert.Single(received);
            Assert.Equal(new[] { "entrust_no", "withdraw_no" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(2, table.Columns.Count);
            Assert.Equal(new object[] { "E1", "W1" }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void MatchReportsFilterOnTheOrderMarketWhenThereIsOne()
        {
            GlobalData.MarketDic.Clear();
            GlobalData.MarketDic.Add(11112, "M2");
            GlobalData.LstTradeAccout.Clear();
            GlobalData.LstTradeAccout.Add(new TradeAccountModel { TradeAccount = "T0", MarketID = "M1" });
            GlobalData.LstTradeAccout.Add(new TradeAccountModel { TradeAccount = "T1", MarketID = "M2" });
            GlobalData.LstTradeAccout.Add(new TradeAccountModel { TradeAccount = "T2", MarketID = "M2" });
            Subscribe("exchange.uft.report.lx.match");

            // MarketDic holds M2, and T1 is the first trade account in that market. So the
            // subscription filters on M2 and T1 (not T2), returns only the listed fields, and
            // starts from now.
            var filtered = Assert.Single(centre.Subscriptions);
            Assert.Equal(new Dictionary<string, string> { { "market_id", "M2" }, { "trade_account", "T1" } }, filtered.Filters);
            Assert.Equal(new[] { "market_id", "trade_account", "entrust_no", "business_no", "business_time", "business_price", "business_price_t", "business_amount", "entrust_bs" }, filtered.ReturnFields);
            Assert.True(filtered.FromNow);

            // With no market known, the same topic subscribes with no filters and no return
            // fields.
            MCHelper.CancelAllTopic();
            GlobalData.MarketDic.Clear();
            Subscribe("exchange.uft.report.lx.match");
            var open = Assert.Single(centre.Subscriptions);
            Assert.Empty(open.Filters);
            Assert.Empty(open.ReturnFields);
        }

        [Fact]
        public void NoticesAlsoGetWhatWasPublishedBefore()
        {
            // Both messages are published before subscribing, yet only the notice is delivered, so
            // the web message gives nothing. The notice table keeps four of the five fields and
            // leaves out body.
            centre.Publish("notice.update.notify.message", Row("market_id", "M1", "notice_code", "N1", "notice_type", "0", "notice_title", "t", "body", "b"));
            centre.Publish("webmsg.update.notify.message", Row("user_id", "100"));
            Subscribe("notice.update.notify.message");
            Subscribe("webmsg.update.notify.message");

            Assert.Equal(new object[] { "M1", "N1", "0", "t" }, Assert.Single(received).Rows[0].ItemArray);
        }

        [Fact]
        public void SubscribersAreCachedUntilCancelled()
        {
            var first = Subscribe("exchange.uft.market.status");
            // A second subscribe to the same topic returns the cached subscriber instead of
            // subscribing again.
            Assert.Same(first, Subscribe("exchange.uft.market.status"));
            centre.Publish("exchange.uft.market.status", Row("market_id", "M1", "trade_mode", "1", "market_status", "2"));
            Assert.Single(received);

            MCHelper.CancelTopic("exchange.uft.market.status");
            // Cancelling a topic that was never subscribed must not throw.
            MCHelper.CancelTopic("unknown.topic");
            centre.Publish("exchange.uft.market.status", Row("market_id", "M1", "trade_mode", "1", "market_status", "3"));
            Assert.Single(received);
            // Once cancelled, the topic subscribes anew with a different subscriber, and nothing
            // more is delivered to the old one.
            Assert.NotSame(first, Subscribe("exchange.uft.market.status"));

            Subscribe("other.topic");
            Assert.Equal(2, centre.Subscriptions.Count);
            MCHelper.CancelAllTopic();
            Assert.Empty(centre.Subscriptions);
        }

        [Fact]
        public void ARefusedSubscribeIsTriedAgain()
        {
            centre.Refused.Add("exchange.uft.market.status");
            // A refused topic yields null and caches nothing, so the next call after the refusal
            // is lifted subscribes for real.
            Assert.Null(Subscribe("exchange.uft.market.status"));
            Assert.Empty(centre.Subscriptions);

            centre.Refused.Clear();
            Assert.NotNull(Subscribe("exchange.uft.market.status"));
            centre.Publish("exchange.uft.market.status", Row("market_id", "M1", "trade_mode", "1", "market_status", "2"));
            Assert.Single(received);
        }

        [Fact]
        public void ShortPushesAndAMissingCentreGiveNull()
        {
            // A buffer too short to hold a message and a null buffer both give null instead of
            // throwing.
            Assert.Null(MCHelper.GetPublishedMsg(1, new byte[20], null));
            Assert.Null(MCHelper.GetPublishedMsg(1, null, null));

            // With the centre detached, subscribing gives null.
            MessageCentre.Detach();
            Assert.Null(Subscribe("exchange.uft.entrust.status"));
        }
    }
}
