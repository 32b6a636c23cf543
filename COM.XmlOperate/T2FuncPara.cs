/*
 * Loads a configuration document that maps function names to numeric codes and lists parameters
 * for each code, then exposes both. ReadT2Para does its work only on the first call: it stores
 * every FunctionID element's code with its Parameter list in the static tree, and copies the code
 * into the matching static field when the Name is one the switch knows. GetT2Para later returns
 * the Value strings stored for a code, and GetT2FunctionID trims a code to its last six digits.
 * Until ReadT2Para has run, every code field reads 0 and GetT2Para returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace COM.XmlOperate
{
    public class T2FuncPara
    {
        /// <summary>
        /// Each code maps to its Parameter elements (Name and Value), in file order.
        /// </summary>
        private static LeftLeaningRedBlackTree<int, List<T2ParaModel>> t2paraTree; //T2功能号以及对应参数,用红黑树存储,T2功能号可能会有重复，所以对应的参数是一个列表

        /// <summary>
        /// Each field stays 0 until ReadT2Para finds a FunctionID whose Name matches in its switch,
        /// then holds that element's Value; if the same Name appears twice, the later element wins.
        /// </summary>
        public static int QueryHangList;
        public static int HangTrade;
        public static int SubmitDelivery;
        public static int QueryWhreceiptToStockAmount;
        public static int QueryInfo;
        public static int FinanceMatchCancel;
        public static int QueryFinance;
        public static int SaveFinanceOrder;
        public static int FinanceMatch;
        public static int FinanceEvaluate;
        public static int SubmitApply;
        public static int QueryCanApply;
        public static int QueryGoodInfo;
        public static int GetMaxEntrust;
        public static int SubmitApplyCancel;
        public static int SubmitCancel;
        public static int SubmitIntime;
        public static int SubmitEntrustFs;
        public static int SubmitEntrust;
        public static int SubmitDeliver;
        public static int QueryLuck;
        public static int QueryMatch;
        public static int SubmitRation;
        public static int QueryHistoryDeal;
        public static int QueryStatement;
        public static int MonthlyStatement;
        public static int HangQueryTodayDeal;
        public static int HangQueryDeliveryRecord;
        public static int HangQueryReplacementRecord;
        public static int HangQueryReplacementCode;
        public static int HangQueryReplacemenAmount;
        public static int ReplacementApply;
        public static int HangQueryMarketingData;
        public static int QueryHoldType;
        public static int HangQueryDeliveryFee;
        public static int HangQueryAllIntegral;
        public static int HangQueryListCode;
        public static int HangQueryIntegralRecord;
        public static int HangQueryIntegralCode;
        public static int QueryTodayDeal;
        public static int QueryTodayOrder;
        public static int QueryConfirmAddition;
        public static int QueryDelivery;
        public static int QueryCancelApply;
        public static int QueryCancelOrder;
        public static int QueryAsset;
        public static int QueryHold;
        public static int QuerySellerHold;
        public static int QueryReceipt;
        public static int GetBizRole;
        public static int GetNotice;
        public static int ModifyNotice;
        public static int GetMarketInfo;
        public static int GetNoticeInfoByCode;
        public static int GetNoticeInfoList;
        public static int GetGenInfoList;
        public static int QueryOperatorList;
        public static int Login;
        public static int Exit;
        public static int HeartBeat;
        public static int UpdateSession;
        public static int SubmitTransfer;
        public static int QueryTransfer;
        public static int GetTradeDate;

        /// <summary>
        /// 取T2功能号的后六位
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetT2FunctionID(int id)
        {
            // Codes up to 999999, including zero and negative ones, pass through unchanged; larger
            // ones keep only the remainder mod 1,000,000. Example: 331100123 gives 100123, while
            // 999999 stays 999999.
            int newID = id;

            if (id > 999999)
            {
                newID = id % 1000000;//保留后六位数
            }

            return newID;
        }

        /// <summary>
        /// T2功能号以及对应参数的红黑树的getter
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static List<string> GetT2Para(int id)
        {
            // A new list is built on every call, so callers may change it freely; it is empty when
            // the tree has not been built.
            var lstvalue = new List<string>();
            if (t2paraTree == null)
            {
                return lstvalue;
            }

            try
            {
                // Only the Value strings are copied, in the order they were stored; the Names are
                // dropped. If the lookup or the loop throws, the empty catch swallows it and the
                // values gathered so far are returned.
                foreach (var m in t2paraTree.GetValueForKey(id))
                {
                    lstvalue.Add(m.Value);
                }
            }
            catch
            {

            }

            return lstvalue;
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="xmlPath"></param>
        public static void ReadT2Para(string xmlPath)
        {
            // Only the first call reads anything: the tree is assigned before the document is
            // read, so a missing file or a later exception still blocks every reload.
            if (t2paraTree != null)
            {
                return;
            }

            t2paraTree = new LeftLeaningRedBlackTree<int, List<T2ParaModel>>((a, b) => { return a.CompareTo(b); });

            // The path is built from the current working directory, so the result depends on where
            // the process was started.
            XmlDocument doc = DESCryptoService.GetDocument(Directory.GetCurrentDirectory() + "\\" + xmlPath);

            // With no document the tree stays empty and every code field keeps 0.
            if (doc == null)
            {
                return;
            }

            // GetElementsByTagName matches FunctionID elements at any depth under the root, in
            // document order.
            var functions = doc.DocumentElement.GetElementsByTagName("FunctionID");
            foreach (XmlNode node in functions)
            {
                var funname = node.Attributes["Name"].Value;
                // A missing Name or Value attribute, or a Value that is not an integer, throws out
                // of this method uncaught, leaving the tree and fields partly filled and, because
                // of the early return above, never reloaded.
                var funvalue = Convert.ToInt32(node.Attributes["Value"].Value);

                List<T2ParaModel> lst = new List<T2ParaModel>();
                var xmlEle = (XmlElement)node;
                // This matches Parameter elements at any depth inside the FunctionID element, not
                // only its direct children.
                var parameters = xmlEle.GetElementsByTagName("Parameter");
                foreach (XmlNode para in parameters)
                {
                    T2ParaModel m = new T2ParaModel();
                    m.Name = para.Attributes["Name"].Value;
                    m.Value = para.Attributes["Value"].Value;
                    lst.Add(m);
                }

                // Every FunctionID goes into the tree, whether or not its Name has a case below.
                t2paraTree.Add(funvalue, lst);

                // Names without a case only reach the tree; the match is exact and case-sensitive.
                switch (funname)
                {
                    case "Login":
                        Login = funvalue;
                        break;
                    case "Exit":
                        Exit = funvalue;
                        break;
                    case "HeartBeat":
                        HeartBeat = funvalue;
                        break;
                    case "UpdateSession":
                        UpdateSession = funvalue;
                        break;
                    case "QueryOperatorList":
                        QueryOperatorList = funvalue;
                        break;
                    case "GetNoticeInfoList":
                        GetNoticeInfoList = funvalue;
                        break;
                    case "GetNoticeInfoByCode":
                        GetNoticeInfoByCode = funvalue;
                        break;
                    case "GetGenInfoList":
                        GetGenInfoList = funvalue;
                        break;
                    case "GetMarketInfo":
                        GetMarketInfo = funvalue;
                        break;
                    case "GetNotice":
                        GetNotice = funvalue;
                        break;
                    case "ModifyNotice":
                        ModifyNotice = funvalue;
                        break;
                    case "GetBizRole":
                        GetBizRole = funvalue;
                        break;
                    case "QueryReceipt":
                        QueryReceipt = funvalue;
                        break;
                    case "QueryHold":
                        QueryHold = funvalue;
                        break;
                    case "QuerySellerHold":
                        QuerySellerHold = funvalue;
                        break;
                    case "QueryAsset":
                        QueryAsset = funvalue;
                        break;
                    case "QueryCancelOrder":
                        QueryCancelOrder = funvalue;
                        break;
                    case "QueryCancelApply":
                        QueryCancelApply = funvalue;
                        break;
                    case "QueryDelivery":
                        QueryDelivery = funvalue;
                        break;
                    case "QueryConfirmAddition":
                        QueryConfirmAddition = funvalue;
                        break;
                    case "QueryTodayOrder":
                        QueryTodayOrder = funvalue;
                        break;
                    case "QueryTodayDeal":
                        QueryTodayDeal = funvalue;
                        break;
                    case "HangQueryTodayDeal":
                        HangQueryTodayDeal = funvalue;
                        break;
                    case "HangQueryDeliveryRecord":
                        HangQueryDeliveryRecord = funvalue;
                        break;
                    case "HangQueryReplacementRecord":
                        HangQueryReplacementRecord = funvalue;
                        break;
                    case "HangQueryReplacementCode":
                        HangQueryReplacementCode = funvalue;
                        break;
                    case "HangQueryReplacemenAmount":
                        HangQueryReplacemenAmount = funvalue;
                        break;
                    case "ReplacementApply":
                        ReplacementApply = funvalue;
                        break;
                    case "HangQueryDeliveryFee":
                        HangQueryDeliveryFee = funvalue;
                        break;
                    case "HangQueryAllIntegral":
                        HangQueryAllIntegral = funvalue;
                        break;
                    case "HangQueryListCode":
                        HangQueryListCode = funvalue;
                        break;
                    case "HangQueryIntegralRecord":
                        HangQueryIntegralRecord = funvalue;
                        break;
                    case "HangQueryIntegralCode":
                        HangQueryIntegralCode = funvalue;
                        break;
                    case "HangQueryMarketingData":
                        HangQueryMarketingData = funvalue;
                        break;
                    case "QueryHoldType":
                        QueryHoldType = funvalue;
                        break;
                    case "QueryHistoryDeal":
                        QueryHistoryDeal = funvalue;
                        break;
                    case "QueryStatement":
                        QueryStatement = funvalue;
                        break;
                    case "MonthlyStatement":
                        MonthlyStatement = funvalue;
                        break;
                    case "SubmitRation":
                        SubmitRation = funvalue;
                        break;
                    case "QueryMatch":
                        QueryMatch = funvalue;
                        break;
                    case "QueryLuck":
                        QueryLuck = funvalue;
                        break;
                    case "SubmitDeliver":
                        SubmitDeliver = funvalue;
                        break;
                    case "SubmitEntrust":
                        SubmitEntrust = funvalue;
                        break;
                    case "SubmitEntrustFs":
                        SubmitEntrustFs = funvalue;
                        break;
                    case "SubmitIntime":
                        SubmitIntime = funvalue;
                        break;
                    case "SubmitCancel":
                        SubmitCancel = funvalue;
                        break;
                    case "SubmitApplyCancel":
                        SubmitApplyCancel = funvalue;
                        break;
                    case "GetMaxEntrust":
                        GetMaxEntrust = funvalue;
                        break;
                    case "QueryCanApply":
                        QueryCanApply = funvalue;
                        break;
                    case "QueryGoodInfo":
                        QueryGoodInfo = funvalue;
                        break;
                    case "SubmitApply":
                        SubmitApply = funvalue;
                        break;
                    case "FinanceEvaluate":
                        FinanceEvaluate = funvalue;
                        break;
                    case "FinanceMatch":
                        FinanceMatch = funvalue;
                        break;
                    case "SaveFinanceOrder":
                        SaveFinanceOrder = funvalue;
                        break;
                    case "QueryFinance":
                        QueryFinance = funvalue;
                        break;
                    case "FinanceMatchCancel":
                        FinanceMatchCancel = funvalue;
                        break;
                    case "QueryInfo":
                        QueryInfo = funvalue;
                        break;
                    case "QueryWhreceiptToStockAmount":
                        QueryWhreceiptToStockAmount = funvalue;
                        break;
                    case "HangTrade":
                        HangTrade = funvalue;
                        break;
                    case "SubmitDelivery":
                        SubmitDelivery = funvalue;
                        break;
                    case "QueryHangList":
                        QueryHangList = funvalue;
                        break;
                    case "QueryTransfer":
                        QueryTransfer = funvalue;
                        break;
                    // The Name expected in the file here is SumbitTransferMall, and it fills the
                    // SubmitTransfer field.
                    case "SumbitTransferMall":
                        SubmitTransfer = funvalue;
                        break;
                    case "GetTradeDate":
                        GetTradeDate = funvalue;
                        break;
                }
            }
        }
    }
}
