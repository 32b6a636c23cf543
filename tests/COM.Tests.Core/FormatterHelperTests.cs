/*
 * Checks FormatterHelper in three groups. The first turns compact time and date digits into
 * display text. The second looks up T2 output field names and column headers from a grid layout,
 * by function number and grid name. The third reads typed values from a DataTable row, with
 * fallbacks for an empty column name, a missing column, a DBNull value and a null row. Reply types
 * every column as string, so each typed getter has to parse text rather than cast.
 */
using COM.XmlOperate;
using System;
using System.Data;
using Xunit;

namespace COM.Tests.Core
{
    public class FormatterHelperTests
    {
        [Fact]
        public void CompactTimesAndDatesAreDisplayed()
        {
            // Six digits split into pairs as hours, minutes and seconds: "143015" shows as
            // 14:30:15.
            Assert.Equal("14:30:15", FormatterHelper.DealTime("143015"));
            Assert.Equal("2024-01-05", FormatterHelper.DealDate("20240105"));
            // A date that is not eight digits long comes back unchanged rather than being split.
            Assert.Equal("2024015", FormatterHelper.DealDate("2024015"));
        }

        /// <summary>
        /// Times shorter than six digits read as if zero-padded on the left: "930" shows as
        /// 00:09:30 and "5" as 00:00:05. The seven-digit "9301500" shows like "93015", so its last
        /// two digits never appear. An empty time stays empty.
        /// </summary>
        [Theory]
        [InlineData("93015", "09:30:15")]
        [InlineData("9301500", "09:30:15")]
        [InlineData("3015", "00:30:15")]
        [InlineData("930", "00:09:30")]
        [InlineData("15", "00:00:15")]
        [InlineData("5", "00:00:05")]
        [InlineData("", "")]
        public void TimesOfEveryLength(string time, string shown)
        {
            Assert.Equal(shown, FormatterHelper.DealTime(time));
        }

        [Fact]
        public void LayoutLookUps()
        {
            // Maps a column name of the dgTradeAccount grid, in the layout of function 331205, to
            // the T2 field that fills it.
            Assert.Equal("trade_account", FormatterHelper.GetT2OutPara(331205, "TradeAccount", "dgTradeAccount"));
            // A seven-digit function number is read by its last six digits.
            Assert.Equal("market_id", FormatterHelper.GetT2OutPara(1331205, "MarketID", "dgTradeAccount"));
            // A column name the grid does not have gives null, not an empty string.
            Assert.Null(FormatterHelper.GetT2OutPara(331205, "Missing", "dgTradeAccount"));

            // The overload taking the grid found once skips the function lookup, and it also gives
            // null for a null column name.
            MyGrid grid = FormatterHelper.GetGrid(331205, "dgTradeAccount");
            Assert.Equal("user_id", FormatterHelper.GetT2OutPara(grid, "UserID"));
            Assert.Null(FormatterHelper.GetT2OutPara(grid, null));

            // Names the grid lacks are kept as keys with an empty value rather than left out, so
            // the dictionary always has one entry per name asked for.
            var some = FormatterHelper.GetT2OutParaDic(331205, "dgTradeAccount", new[] { "Prop", "Missing" });
            Assert.Equal("account_property", some["Prop"]);
            Assert.Equal(string.Empty, some["Missing"]);
            // With no names given, every column comes back in layout order, the hidden UserID
            // included.
            var all = FormatterHelper.GetT2OutParaDic(331205, "dgTradeAccount");
            Assert.Equal(new[] { "TradeAccount", "MarketID", "Prop", "SettlementAccount", "UserID" }, all.Keys);
            Assert.Equal("settlement_account", all["SettlementAccount"]);

            // The hidden user ID column has no header in the list.
            Assert.Equal(new[] { "交易账号", "市场", "账户属性", "结算账号" }, FormatterHelper.GetDataName(331205, "dgTradeAccount"));
        }

        [Fact]
        public void TypedValuesFromAReplyRow()
        {
            // Row 0 holds real text values, so each getter parses it into its type.
            DataTable dt = Reply();
            DataRow row = dt.Rows[0];
            Assert.Equal("T1", FormatterHelper.GetColStringValue(dt, row, "name"));
            Assert.Equal(12.5m, FormatterHelper.GetColDecimalValue(dt, row, "price"));
            // The 0.2 rate is scaled by 100 and given one decimal place, which reads as "20.0%".
            Assert.Equal("20.0%", FormatterHelper.GetColPercentString(dt, row, "rate", 1));
            Assert.Equal(7, FormatterHelper.GetColIntValue(dt, row, "amount"));
        }

        [Fact]
        public void MissingOrEmptyColumns()
        {
            // Row 1 is all DBNull, which tests the fallback of every getter.
            DataTable dt = Reply();
            DataRow row = dt.Rows[1];
            // An empty column name, a missing column and a DBNull value all read as string.Empty.
            Assert.Equal(string.Empty, FormatterHelper.GetColStringValue(dt, row, ""));
            Assert.Equal(string.Empty, FormatterHelper.GetColStringValue(dt, row, "missing"));
            Assert.Equal(string.Empty, FormatterHelper.GetColStringValue(dt, row, "name"));
            // DBNull and a missing column both read as zero for decimals.
            Assert.Equal(0m, FormatterHelper.GetColDecimalValue(dt, row, "price"));
            Assert.Equal(0m, FormatterHelper.GetColDecimalValue(dt, row, "missing"));
            // An empty percent string comes back for DBNull, for a null row and for a missing
            // column alike.
            Assert.Equal(string.Empty, FormatterHelper.GetColPercentString(dt, row, "rate"));
            Assert.Equal(string.Empty, FormatterHelper.GetColPercentString(dt, null, "rate"));
            Assert.Equal(string.Empty, FormatterHelper.GetColPercentString(dt, row, "missing"));
            // A zero, DBNull or missing value reads as the default unless isUseDefault is false.
            Assert.Equal(1, FormatterHelper.GetColIntValue(dt, row, "amount"));
            // An explicit default of 3 replaces the implicit 1 seen just above when the column is
            // missing.
            Assert.Equal(3, FormatterHelper.GetColIntValue(dt, row, "missing", 3));
            // With isUseDefault false, the "0" text gives 0 and not the default of 3.
            Assert.Equal(0, FormatterHelper.GetColIntValue(dt, dt.Rows[0], "zero", 3, false));
        }

        private static DataTable Reply()
        {
            // Every column is a string column, as in a T2 reply, so the values are text that the
            // getters must convert.
            var dt = new DataTable();
            foreach (string name in new[] { "name", "price", "rate", "amount", "zero" })
            {
                dt.Columns.Add(name, typeof(string));
            }
            dt.Rows.Add("T1", "12.5", "0.2", "7", "0");
            // The second row is all DBNull for the missing-value cases.
            dt.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            return dt;
        }
    }
}
