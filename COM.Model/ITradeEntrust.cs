/*
 * Contract for a window that places and cancels orders. DoEntrust returns its text through the out
 * parameter, and the two refresh methods are separate hooks for the entrust side and the revoke
 * side.
 */
using COM.Model;

namespace COM.Interface
{
    /// <summary>
    /// 下单和撤单窗口实现，调用 TradeHelper.doRevokeEntrust 时传入
    /// </summary>
    public interface ITradeEntrust
    {
        bool DoEntrust(EntrustInfoModel entrustInfo, bool showMessage, out string message);

        bool DoRevokeEntrust(EntrustInfoModel entrustInfo, bool showMessage);

        void entrustRefresh();

        void revokeRefresh();
    }
}
