/*
 * Data for one pre-set order, kept in SpotSaleXmlHelper's lists. The quantity is a whole number
 * and the price a decimal.
 */
namespace COM.Model.TradeModel
{
    /// <summary>
    /// 一笔预约买入或卖出的委托
    /// </summary>
    public class HangPreBuyModel
    {
        public bool IsNoName { get; set; }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        public string TradeAccount { get; set; }

        public string JqNoInfo { get; set; }

        public string JqNumInfo { get; set; }

        public string MarkOrTransfer { get; set; }

        public int OrderAmount { get; set; }

        public decimal OrderPrice { get; set; }
    }
}
