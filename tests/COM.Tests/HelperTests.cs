/*
 * Checks small helpers: DES encryption, TradeHelper's multiple test, trade-info text and price
 * digit format. It also checks the request log that T2Helper writes into the WinT2MessageViewModel
 * singleton. The log's entries are added through the dispatcher, so the test runs the queue with
 * Pump before reading them.
 */
using COM.Model.TradeModel;
using COM.T2;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using Xunit;

namespace COM.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DesEncryptsToTheKnownValueAndBack()
        {
            // The value from an independent DES-CBC (key and IV "12345678").
            Assert.Equal("CC3226F91419910F", Des.Encrypt("abc123", "12345678"));
            // The round trip also covers non-ASCII text under a second key.
            Assert.Equal("交易abc", Des.Decrypt(Des.Encrypt("交易abc", "87654321"), "87654321"));
        }

        [Fact]
        public void IsTimesNeedsAWholeMultiple()
        {
            Assert.True(TradeHelper.IsTimes(300, 100));
            Assert.False(TradeHelper.IsTimes(250, 100));
            // A zero step gives false rather than throwing.
            Assert.False(TradeHelper.IsTimes(100, 0));
        }

        [Fact]
        public void TradeInfoListsFieldsAndValues()
        {
            var listed = TradeHelper.GetTradeInfoStr(1, "Q", new List<string> { "a", "b" }, new List<object> { 1, "x" });
            // The list overload and the array overload of the values must give the same text.
            var arrayed = TradeHelper.GetTradeInfoStr(1, "Q", new List<string> { "a", "b" }, new object[] { 1, "x" });

            // After the header line come the names and then the values, each item followed by "|".
            Assert.Equal("FuncID[1],FuncName[Q]:\r\na|b|\r\n1|x|".Replace("\r\n", System.Environment.NewLine), listed);
            Assert.Equal(listed, arrayed);
            // When the counts differ, the list overload appends the message to its text, while the
            // array overload returns only the message.
            Assert.EndsWith("Para Length not equal value length", TradeHelper.GetTradeInfoStr(1, "Q", new List<string> { "a" }, new List<object>()));
            Assert.Equal("Para Length not equal value length", TradeHelper.GetTradeInfoStr(1, "Q", new List<string> { "a" }, new object[0]));
        }

        [Fact]
        public void DecimalDigitsFollowThePrice()
        {
            // The format follows the price's decimal places up to four: 12 gives F0, 1.5 gives F1
            // and 1.2345 gives F4. Five places, as in 1.23456, fall back to F2.
            Assert.Equal("F0", TradeHelper.FormatDecimalDigits(12m));
            Assert.Equal("F1", TradeHelper.FormatDecimalDigits(1.5m));
            Assert.Equal("F4", TradeHelper.FormatDecimalDigits(1.2345m));
            Assert.Equal("F2", TradeHelper.FormatDecimalDigits(1.23456m));
        }

        private static void Pump(Dispatcher dispatcher)
        {
            // The Background item runs only after the work queued earlier at higher priority, and
            // it then ends the pushed frame.
            var frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void RequestLogShowsCommandsAndAttachesReplies()
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            // The singleton is destroyed first so that the test starts with no view model.
            WinT2MessageViewModel.DestroyInstance();
            T2Helper.AddCMDInfo(7, "before", new List<string>(), new List<object>());
            // With no view model, the entry for 7 is not kept, so the reply for 7 later finds
            // nothing to attach to.
            Assert.False(WinT2MessageViewModel.CanAddModel());

            var vm = WinT2MessageViewModel.GetInstance(dispatcher);
            T2Helper.AddCMDInfo(5, "first", new List<string> { "k" }, new List<object> { "v" });
            T2Helper.AddCMDInfo(5, "second", new List<string>(), new List<object>());
            Pump(dispatcher);
            var reply = new DataTable();
            // Two entries share function 5, and the reply attaches to the first of them only, as
            // the next asserts show.
            T2Helper.ChangeCMDDateTable(5, reply);
            T2Helper.ChangeCMDDateTable(7, new DataTable());

            Assert.Equal(new[] { "first", "second" }, vm.LstT2Msg.Select(m => m.Description));
            Assert.Same(reply, vm.LstT2Msg[0].AcceptMsg);
            Assert.Null(vm.LstT2Msg[1].AcceptMsg);
            // Destroying the singleton again leaves none for later tests.
            WinT2MessageViewModel.DestroyInstance();
        }
    }
}
