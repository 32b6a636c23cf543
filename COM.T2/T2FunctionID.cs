/*
 * Exposes T2 function numbers under fixed names. Each property reads T2FuncPara on every access
 * instead of storing a copy, so any change there shows up here.
 */
using COM.XmlOperate;

namespace COM.T2
{
	/// <summary>
	/// Internal, so only code in this assembly can use these names.
	/// </summary>
	internal class T2FunctionID
	{
		public static int Login => T2FuncPara.Login;

		public static int Exit => T2FuncPara.Exit;

		public static int HeartBeat => T2FuncPara.HeartBeat;

		public static int UpdateSession => T2FuncPara.UpdateSession;

		public static int QueryOperatorList => T2FuncPara.QueryOperatorList;

		public static int GetNoticeInfoList => T2FuncPara.GetNoticeInfoList;

		public static int GetNoticeInfoByCode => T2FuncPara.GetNoticeInfoByCode;

		public static int GetGenInfoList => T2FuncPara.GetGenInfoList;

		public static int GetMarketInfo => T2FuncPara.GetMarketInfo;

		public static int GetNotice => T2FuncPara.GetNotice;

		public static int ModifyNotice => T2FuncPara.ModifyNotice;

		public static int GetBizRole => T2FuncPara.GetBizRole;

		public static int GetTradeDate => T2FuncPara.GetTradeDate;
	}
}
