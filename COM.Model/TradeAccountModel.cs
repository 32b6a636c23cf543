/*
 * One trade account row. GetMarketTradeAccount selects among these by comparing MarketID as plain
 * text.
 */
namespace COM.Model
{
    /// <summary>
    /// 交易账户
    /// </summary>
    public class TradeAccountModel
    {
        public string UserID { get; set; }

        public string TradeAccount { get; set; }

        public string Prop { get; set; }

        public string MarketID { get; set; }

        public string SettlementAccount { get; set; }
    }
}
