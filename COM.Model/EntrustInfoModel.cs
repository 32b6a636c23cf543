/*
 * Plain data for one order, passed to ITradeEntrust's DoEntrust and DoRevokeEntrust. The direction
 * is kept as text, and the quantities and price as decimals.
 */
namespace COM.Model
{
    /// <summary>
    /// 一笔待挂牌或待撤销的委托
    /// </summary>
    public class EntrustInfoModel
    {
        /// <summary>
        /// 1 买入，2 卖出
        /// </summary>
        public string EntrustDirection { get; set; }

        public string TradeAccount { get; set; }

        public string ProdCode { get; set; }

        public string ProdName { get; set; }

        public string EntrustNo { get; set; }

        public string EntrustPreNo { get; set; }

        public decimal EntrustAmount { get; set; }

        public decimal BusinessAmount { get; set; }

        public decimal EntrustPrice { get; set; }
    }
}
