/*
 * Helpers for the trading screens: a divisibility check, text for logging T2 request parameters, a
 * format-string picker for prices, and a flow that confirms and then places or revokes a set of
 * orders. doRevokeEntrust drives the order flow through an ITradeEntrust, asks the user through
 * HsMessageBox before and during the run, and calls the implementation's refresh methods after
 * batch work. The log helpers write a function id and name, then the parameter names and their
 * values on separate lines, each item ended by '|'.
 */
using HSUCF.Communication;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COM.Interface;
using COM.Model;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace COM.T2
{
    public class TradeHelper
    {
        /// <summary>
        /// 判断源数是否为目标数的整数倍
        /// </summary>
        /// <param name="source">源数</param>
        /// <param name="target">目标数</param>
        public static bool IsTimes(int source, int target)
        {
            // A zero target returns false instead of letting the modulo throw
            // DivideByZeroException; otherwise 10 and 5 gives true, 7 and 5 gives false, and -10
            // and 5 gives true because the remainder is 0.
            if (target == 0)
                return false;
            int i = source % target;
            if (i == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取交易日志字符串
        /// 如果模型为基类,请勿使用该方法
        /// </summary>
        public static string GetTradeInfoStr(int funcID, string funcName, IList<string> listPara, IList<object> listValue)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("FuncID[{0}],FuncName[{1}]:", funcID, funcName));
            sb.AppendLine();
            // The header is written before the length check here, so a mismatch still yields the
            // function line followed by the error text.
            if (listPara.Count != listValue.Count)
            {
                sb.Append("Para Length not equal value length");
                return sb.ToString();
            }
            else
            {
                // For id 305681 with names a,b and values 1,2, the result is the header line, then
                // "a|b|", then "1|2|", with no newline after the values.
                foreach (string printPara in listPara)
                {
                    sb.Append(printPara);
                    sb.Append('|');
                }
                sb.AppendLine();
                foreach (object paraValue in listValue)
                {
                    sb.Append(paraValue);
                    sb.Append('|');
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 获取交易日志字符串
        /// </summary>
        public static string GetTradeInfoStr(int funcID, string funcName, IList listPara, object[] listValue)
        {
            StringBuilder sb = new StringBuilder();
            // Unlike the generic overload, a mismatch here returns only the error text, without
            // the function header.
            if (listPara.Count != listValue.Length)
            {
                sb.Append("Para Length not equal value length");
                return sb.ToString();
            }
            else
            {
                sb.Append(string.Format("FuncID[{0}],FuncName[{1}]:", funcID, funcName));
                sb.AppendLine();
                foreach (object printPara in listPara)
                {
                    sb.Append(printPara);
                    sb.Append('|');
                }
                sb.AppendLine();
                for (int i = 0; i < listValue.Length; i++)
                {
                    sb.Append(listValue[i]);
                    sb.Append('|');
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Picks a standard numeric format string from how many digits follow the '.' in
        /// price.ToString(); decimal keeps trailing zeros, so 12.50m gives "F2", 3.1m gives "F1"
        /// and 10m gives "F0".
        /// </summary>
        public static String FormatDecimalDigits(decimal price)
        {
            String priceDecimalDigits = "F2";
            try
            {
                String strPrice = price.ToString().Trim();
                String decimalNum = "";
                // Only '.' is looked for, so under a culture whose decimal separator is a comma,
                // every price takes the "F0" branch.
                if (strPrice.Contains("."))
                {
                    decimalNum = strPrice.Substring(strPrice.IndexOf(".") + 1);
                }
                else
                {
                    return "F0";
                }
                int lenghtDecimal = 0;
                lenghtDecimal = decimalNum.Length;

                switch (lenghtDecimal)
                {
                    case 1: priceDecimalDigits = "F1"; break;
                    case 2: priceDecimalDigits = "F2"; break;
                    case 3: priceDecimalDigits = "F3"; break;
                    case 4: priceDecimalDigits = "F4"; break;
                    // Five or more digits, such as 1.23456m, fall back to "F2".
                    default: priceDecimalDigits = "F2"; break;
                }
                return priceDecimalDigits;
            }
            catch (Exception)
            {
                return priceDecimalDigits;
            }
        }

        /// <summary>
        /// Confirms and then places (Up, SwitchUp) or revokes (Down) the given orders through
        /// doEntrust. Returns the joined entrust numbers of orders placed successfully, or "" when
        /// nothing was placed, the user cancelled, doEntrust is null or the mode is Down.
        /// </summary>
        public static string doRevokeEntrust(ObservableCollection<EntrustInfoModel> entrustInfo, GlobalData.EntrustMode entrustMode, ITradeEntrust doEntrust, Action onCompleted = null)
        {
            if (entrustInfo == null || entrustInfo.Count == 0) return "";
            int successCount = 0;
            int failCount = 0;
            bool isSuccess = false;
            string lstSuccessEntrNo = "";
            string strPromptMsg = "你确定要撤销吗？";
            if (entrustMode == GlobalData.EntrustMode.Up)
            {
                strPromptMsg = "你确定要挂牌吗？";
            }
            else if (entrustMode == GlobalData.EntrustMode.Down)
            {
                strPromptMsg = "你确定要撤销吗？";
            }
            string msg = "";
            // A single order gets a detailed prompt whose lot count is EntrustAmount minus
            // BusinessAmount, so 10 entrusted with 3 filled shows 7; several orders get only a
            // count.
            if (entrustInfo.Count <= 1)
            {
                string entrustDirection = "";
                // Direction "1" is shown as buy and "2" as sell; any other value leaves it blank.
                if (entrustInfo[0].EntrustDirection == "1")
                {
                    entrustDirection = "买入";
                }
                else if (entrustInfo[0].EntrustDirection == "2")
                {
                    entrustDirection = "卖出";
                }
                decimal tempEntrAm = entrustInfo[0].EntrustAmount - entrustInfo[0].BusinessAmount;
                msg = "交易账号：" + entrustInfo[0].TradeAccount + "\n\n商品代码：" + entrustInfo[0].ProdCode + "\n\n商品名称：" + entrustInfo[0].ProdName + "\n\n商品买/卖：" + entrustDirection + "\n\n挂牌价格："
                    + entrustInfo[0].EntrustPrice + "元\n\n挂牌数量(批)：" + tempEntrAm + "\n\n" + strPromptMsg;
            }
            else
            {
                msg = "有" + entrustInfo.Count + "笔委托待下达，" + strPromptMsg;
            }

            MessageBoxResult msgResult = MessageBoxResult.None;
            // SwitchUp skips the dialog and proceeds as if OK was pressed.
            if (entrustMode == GlobalData.EntrustMode.SwitchUp)
            {
                msgResult = MessageBoxResult.OK;
            }
            else
            {
                msgResult = HsMessageBox.Show(msg, "撤销确认", MessageBoxButton.OKCancel);
            }
            // A dialog result other than OK or Cancel falls through to the final return of "".
            if (msgResult == MessageBoxResult.Cancel)
            {
                return "";
            }
            else if (msgResult == MessageBoxResult.OK)
            {
                if (doEntrust == null) return "";
                try
                {
                    if (entrustMode == GlobalData.EntrustMode.Up || entrustMode == GlobalData.EntrustMode.SwitchUp)
                    {
                        if (entrustInfo.Count == 1)
                        {
                            string msgPromt = "";
                            isSuccess = doEntrust.DoEntrust(entrustInfo[0], true, out msgPromt);
                            if (isSuccess)
                            {
                                // The order's number comes from EntrustPreNo when it is set,
                                // otherwise from EntrustNo; if both are empty, "1" is returned so
                                // the caller still gets a non-empty result meaning success.
                                if (entrustInfo[0].EntrustPreNo == "")
                                {
                                    lstSuccessEntrNo = lstSuccessEntrNo + entrustInfo[0].EntrustNo;
                                    if (lstSuccessEntrNo == "") lstSuccessEntrNo = "1";
                                }
                                else
                                {
                                    lstSuccessEntrNo += entrustInfo[0].EntrustPreNo;
                                }

                            }
                        }
                        else if (entrustInfo.Count > 1)
                        {
                            foreach (EntrustInfoModel item in entrustInfo)
                            {
                                string msgPromt = "";
                                // Batch orders pass false where a single order passes true, and
                                // each failure asks whether to go on; answering No stops the loop,
                                // and later orders are not tried.
                                isSuccess = doEntrust.DoEntrust(item, false, out msgPromt);
                                if (isSuccess)
                                {
                                    ++successCount;
                                    if (item.EntrustPreNo == "")
                                    {
                                        // Numbers are appended with no separator, so orders 101
                                        // and 102 give "101102".
                                        lstSuccessEntrNo = lstSuccessEntrNo + item.EntrustNo;
                                    }
                                    else
                                    {
                                        lstSuccessEntrNo += item.EntrustPreNo;
                                    }
                                }
                                else if (!isSuccess)
                                {
                                    ++failCount;
                                    MessageBoxResult msgResultNo = HsMessageBox.Show("委托失败【" + msgPromt + "】，是否继续下单？", "下单确认", MessageBoxButton.YesNo);
                                    if (msgResultNo == MessageBoxResult.No)
                                    {
                                        break;
                                    }
                                }
                            }
                            // After the loop, whatever the outcome, the list is refreshed and a
                            // summary of success and fail counts is shown on the UI thread.
                            doEntrust.entrustRefresh();
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                HsMessageBox.Show(Application.Current.MainWindow, "下单完成，成功" + successCount + "笔，失败" + failCount + "笔");
                            }));
                        }
                    }
                    else if (entrustMode == GlobalData.EntrustMode.Down)
                    {
                        if (entrustInfo.Count == 1)
                        {
                            // In Down mode the return value stays "", so callers learn the outcome
                            // only through doEntrust.
                            doEntrust.DoRevokeEntrust(entrustInfo[0], false);
                        }
                        else if (entrustInfo.Count > 1)
                        {
                            // The batch revoke starts on a task and the method returns before it
                            // ends; the task runs the whole loop on the UI thread through
                            // Dispatcher.Invoke so the failure prompts can show there.
                            Task.Factory.StartNew(() =>
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    foreach (EntrustInfoModel item in entrustInfo)
                                    {
                                        isSuccess = doEntrust.DoRevokeEntrust(item, false);
                                        if (isSuccess)
                                        {
                                            ++successCount;
                                        }
                                        else if (!isSuccess)
                                        {

                                            MessageBoxResult msgResultNo = HsMessageBox.Show("委托编号：" + item.EntrustNo + "\n\n撤销失败，是否继续撤单？", "撤销确认", MessageBoxButton.YesNo);
                                            if (msgResultNo == MessageBoxResult.No)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }));
                            }).ContinueWith((t) =>
                            {
                                // Once the task ends, revokeRefresh is called and onCompleted, if
                                // given, is posted to the UI thread, so callers should wait for
                                // onCompleted rather than rely on the return value.
                                doEntrust.revokeRefresh();
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (onCompleted != null)
                                    {
                                        onCompleted();
                                    }
                                }));
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors thrown while placing or revoking are logged and shown to the user;
                    // the method then returns whatever numbers were gathered before the error.
                    UcfContext.LogException(ex);
                    HsMessageBox.Show(ex.Message, "撤销确认", MessageBoxButton.OK);
                }
                finally
                {
                }
                return lstSuccessEntrNo;
            }
            return "";
        }
    }
}
