/*
 * Process-wide static state of the client: identity, session and account fields, market maps and
 * per-product prices. All of it sits in static properties that any caller can read or replace.
 * Nothing here loads or checks the values. The collections start empty rather than null, so
 * callers can enumerate them before login. GetMarketTradeAccount is the only method, and it
 * filters the trade account list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace COM.Model
{
    /// <summary>
    /// 客户端全局数据：登录后由 T2Operate 填写，供各窗口和订阅读取
    /// </summary>
    public class GlobalData
    {
        /// <summary>
        /// 批量委托的方式：挂牌、撤牌、切换挂牌（不再确认）
        /// </summary>
        public enum EntrustMode
        {
            Up,
            Down,
            SwitchUp
        }

        public static string UserId { get; set; }

        public static string holderName { get; set; }

        public static string RootUserId { get; set; }

        public static string SecretPwd { get; set; }

        public static string Session { get; set; }

        public static string Token { get; set; }

        public static string MiddleMan { get; set; }

        /// <summary>
        /// 根账户的账号
        /// </summary>
        public static string Account { get; set; }

        /// <summary>
        /// 交易账户登录时的账号，根账户登录时为空
        /// </summary>
        public static string TradeUserAccount { get; set; }

        public static string UserFullName { get; set; }

        public static string ClientIP { get; set; }

        public static string ClientMAC { get; set; }

        /// <summary>
        /// 当前交易账户所在的市场
        /// </summary>
        public static string MarketId { get; set; }

        public static string cellPhone { get; set; }

        public static string personAddr { get; set; }

        /// <summary>
        /// 今天的格林尼治日期，yyyyMMdd
        /// </summary>
        public static string GMTDate
        {
            // Recomputed from the UTC clock on every read, so the value turns over at UTC midnight
            // rather than local midnight, and two reads on either side of it differ.
            get { return DateTime.UtcNow.ToString("yyyyMMdd"); }
        }

        /// <summary>
        /// 用户ID与根用户ID相同即为根账户登录
        /// </summary>
        public static bool RootOperator { get; set; }

        /// <summary>
        /// 是否显示财务管理菜单，读菜单时只会关掉
        /// </summary>
        public static bool HasFinance { get; set; } = true;

        /// <summary>
        /// 交易模式（11115 预售，11112 订单）对应的市场ID
        /// </summary>
        public static Dictionary<int, string> MarketDic { get; set; } = new Dictionary<int, string>();

        public static List<string> MarketList { get; set; } = new List<string>();

        /// <summary>
        /// The example reads this list right after GetOperatorList and takes element 0, so the
        /// list's order decides which account is used first.
        /// </summary>
        public static List<TradeAccountModel> LstTradeAccout { get; set; } = new List<TradeAccountModel>();

        public static Dictionary<int, bool> KLineAuthorityDic { get; set; } = new Dictionary<int, bool>();

        /// <summary>
        /// 商品代码对应的发行价
        /// </summary>
        public static Dictionary<string, decimal> IPOPrice { get; set; } = new Dictionary<string, decimal>();

        /// <summary>
        /// 该市场下的交易账户
        /// </summary>
        public static List<TradeAccountModel> GetMarketTradeAccount(string marketId)
        {
            // An exact, case-sensitive text match on MarketID. It builds a new list on each call,
            // empty when nothing matches, so editing the result leaves LstTradeAccout unchanged.
            // With accounts in markets 1001 and 1002, passing "1001" gives only the first account.
            return LstTradeAccout.Where(a => a.MarketID == marketId).ToList();
        }
    }
}
