/*
 * Holds shared values for building T2 requests: fixed field values for exchange ID, business type
 * and entrust way, a row count for batched queries, and a set of Chinese text labels, one per
 * request kind.
 */
namespace COM.T2
{
	public class T2Data
	{
		/// <summary>
		/// Mutable static field with no initializer, so it reads as null until some caller assigns
		/// it.
		/// </summary>
		public static string otcexchTypeStr;

		/// <summary>
		/// Const strings are copied into each calling assembly when it is compiled, so changing one
		/// needs those callers rebuilt too.
		/// </summary>
		public const string ExchangeID = "0";

		public const string BizType = "pcClient";

		public const string OpEntrustWay = "7";
		/// <summary>
		/// Static and not const, so callers see any runtime change to this default of 500.
		/// </summary>
		public static int OnceQueryAmount = 500;
		/// <summary>
		/// Each Remark or Ramrk constant is fixed Chinese text naming one request kind; duplicate
		/// values are not prevented.
		/// </summary>
		public const string TransDescInfo = "调货信息描述查询";
		public const string RemarkCanUseBalance = "可用资金查询";
		public const string RemarkBuy = "普通委托";
		public const string RemarkBuyfs = "发售委托";
		public const string RemarkIntime = "即期委托";
		public const string RemarkQueryGoodInfo = "委托商品信息查询";
		public const string RemarkQueryInfo = "用户最大交易量查询";
		public const string RemarkFinanceEvaluate = "融资评估";
		public const string RemarkFinanceMatch = "融资匹配";
		public const string RemarkSaveFinanceOrder = "融资下单";
		public const string RamrkApply = "申购操作";
		public const string RemarkCanApply = "市场查询";
		public const string RemarkCancel = "撤单操作";
		public const string RemarkQueryCancel = "撤单查询";
		public const string RamrkCancelApply = "申购撤单操作";
		public const string RemarkQueryCancelApply = "申购撤单查询";
		public const string RemarkSubmitRation = "确认增发配售操作";
		public const string RemarkRation = "增发配售查询";
		public const string RamrkDelivery = "交收操作";
		public const string RemarkHold = "持仓查询";
		public const string RemarkAsset = "资金查询";
		public const string RemarkTodayEntrust = "当日委托查询";
		public const string RemarkTodayDeal = "当日成交查询";
		public const string RemarkSummaryDeal = "成交汇总查询";
		public const string RemarkMarketingData = "营销管理数据查询";
		public const string RemarkReplacementRecord = "置换记录查询";
		public const string RemarkReplacementCode = "可置换代码查询";
		public const string RemarkReplacementAmount = "可置换数量查询";
		public const string RemarkHistoryEntrust = "历史委托查询";
		public const string RemarkHistoryDeal = "历史成交查询";
		public const string RemarkStatement = "日结单查询";
		public const string RemarkMatch = "商品配号查询";
		public const string RemarkLuck = "中签查询";
		public const string RemarkDeliveryQuery = "交收查询";
		public const string RemarkQueryFinance = "融资成交信息查询";
		public const string RemarkQueryReceipt = "仓单查询";
		public const string RemarkFinanceMatchCancel = "融资匹配取消";
		public const string RemarkWhreceiptToStockAmount = "根据仓单查询可份额化数量";
	}
}
