/*
 * Loads the SpotSale and Hang menu trees from XML configuration files, and keeps per-usage lists
 * of pre-orders for the current user, reading them from and writing them to the user account file.
 * GetMenus reads its file once and caches the result, also clearing GlobalData.HasFinance when
 * menu 18 is absent or collapsed, while GetHangMenus re-reads its file on every call. ReadXml
 * turns each top-level Func node into a MenuInfo tree through XMLOperate.GetMenuFromXmlNode. The
 * pre-order lists live in one static dictionary keyed by usage: LoadPreXml refills it for
 * GlobalData.UserId, GetPreLst hands out or creates a list, and SavePreXml writes the whole
 * dictionary back under that user's entry.
 */
using COM.Model;
using COM.Model.TradeModel;
using HSUCF.Tools;
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Xml;
using HSUCF.WPF.Core;

namespace COM.XmlOperate
{
    public class SpotSaleXmlHelper
    {
        /// <summary>
        /// Filled by the first GetMenus call and never reset; even an empty result is non-null, so
        /// the file is not read again.
        /// </summary>
        private static List<MenuInfo> menus = null;
        /// <summary>
        /// Holds the last list built by GetHangMenus; each call replaces it with a freshly read
        /// one.
        /// </summary>
        private static List<MenuInfo> menusHang = null;
        /// <summary>
        /// Relative path and XPath handed to ReadXml; the XPath selects the top-level Func elements
        /// under the root element.
        /// </summary>
        private const string xmlPath = @"Config/sys/SystemFuncAll/SpotSaleMenus.xml";
        private const string menuXPath = "SpotSaleMenus/Func";
        private const string xmlHangPath = @"Config/sys/SystemFuncAll/HangMenu.xml";
        private const string menuHangXPath = "HangMenu/Func";

        /// <summary>
        /// 在菜单列表中查找指定ID的菜单，返回其所在顶级菜单的索引（找不到返回-1）
        /// </summary>
        /// <param name="menuList"></param>
        /// <param name="id"></param>
        /// <param name="mi">找到的菜单</param>
        /// <returns></returns>
        public static int IndexOfParent(List<MenuInfo> menuList, int id, out MenuInfo mi)
        {
            // Searches each top-level entry and then its subtree depth-first, returning the
            // position of the top-level entry that holds the ID and setting mi to the matching
            // node itself. Example: with [A(ID 1, child B(ID 18)), C(ID 2)], id 18 returns 0 with
            // mi = B, and id 2 returns 1 with mi = C. Only the first match in that order counts;
            // an empty list or no match gives -1 and null.
            int index = 0;
            foreach (MenuInfo info in menuList)
            {
                if (info.ID == id)
                {
                    mi = info;
                    return index;
                }
                else if (IsInChild(info.Children, id, out mi))
                {
                    // The ID was found somewhere below this top-level entry; IsInChild has already
                    // set mi to that node.
                    return index;
                }
                // Counts top-level entries only, so the result indexes menuList, never a child
                // list.
                ++index;
            }
            mi = null;
            return -1;
        }

        /// <summary>
        /// Pre-order depth-first search that returns on the first match; it recurses only into
        /// non-null Children, but the list passed in must itself be non-null.
        /// </summary>
        private static bool IsInChild(List<MenuInfo> menuList, int id, out MenuInfo mi)
        {
            foreach (MenuInfo info in menuList)
            {
                if (info.ID == id)
                {
                    mi = info;
                    return true;
                }
                else if (info.Children != null && IsInChild(info.Children, id, out mi))
                {
                    return true;
                }
            }
            // The out parameter has to be assigned on every path, so a miss reports null.
            mi = null;
            return false;
        }

        public static List<MenuInfo> GetMenus()
        {
            if (menus == null)
            {
                // Runs only on the first call; later calls return this same list object.
                menus = ReadXml(xmlPath, menuXPath);

                //财务管理的菜单是个二级菜单的父菜单，需判断功能号18是否返回来判断是否显示菜单
                //这里传入的mi只用来做判断
                MenuInfo mi;
                // A missing menu 18 or a collapsed one clears HasFinance; nothing here sets it
                // back to true, and because this check runs once, later changes to the menu list
                // are not re-checked.
                if (IndexOfParent(menus, 18, out mi) < 0 || mi == null || mi.IsVisible == Visibility.Collapsed)
                {
                    GlobalData.HasFinance = false;
                }
            }

            return menus;
        }

        ///<summary>
        /// 读取菜单配置
        ///</summary>
        ///<param name="path">xml文件的相对路径</param>
        ///<param name="xpath">xpath表达式</param>
        private static List<MenuInfo> ReadXml(string path, string xpath)
        {
            // A missing or unreadable document yields this empty list rather than null.
            List<MenuInfo> menus = new List<MenuInfo>();

            HSXmlReader hReader = new HSXmlReader();
            // Top-level Func nodes are read with no parent; GetMenuFromXmlNode passes each node as
            // the parent of its own children.
            XmlNode parentNode = null;

            // A null document skips all parsing and returns the empty list.
            XmlDocument doc = DESCryptoService.GetDocument(path);

            if (doc != null)
            {
                hReader.Document = doc;

                var nodeLst = hReader.GetXmlNodeList(xpath);

                foreach (XmlNode node in nodeLst)
                {
                    // Builds the node's whole subtree recursively, so each entry already carries
                    // its nested children.
                    MenuInfo menu = XMLOperate.Instance.GetMenuFromXmlNode(node, parentNode);
                    menus.Add(menu);
                }
            }

            return menus;
        }

        #region 点差挂牌

        public static List<MenuInfo> GetHangMenus()
        {
            if (menusHang == null)
            {
                // Every call rebuilds the list from the file, so edits to the file show up on the
                // next call.
                menusHang = ReadXml(xmlHangPath, menuHangXPath);
            }
            else
            {
                // Empties the previous list object before replacing it, so a caller still holding
                // that object sees it emptied instead of keeping the old entries.
                menusHang.Clear();
                menusHang = ReadXml(xmlHangPath, menuHangXPath);
            }

            return menusHang;
        }



        #region 预约购买和卖出

        /// <summary>
        /// Keyed by usage (the Apply attribute in the file); each value is the observable list used
        /// for that usage. LoadPreXml refills it, GetPreLst adds keys, and SavePreXml writes every
        /// key out.
        /// </summary>
        private static Dictionary<string, System.Collections.ObjectModel.ObservableCollection<HangPreBuyModel>> lstPreEntrust = new Dictionary<string, System.Collections.ObjectModel.ObservableCollection<HangPreBuyModel>>();//闪电下单的预约list


        /// <summary>
        /// 获取预约的list
        /// </summary>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<HangPreBuyModel> GetPreLst(string usage)
        {
            // Linear scan comparing keys with string equality; on a miss an empty list is created
            // and registered, so the same usage later gets this same instance and SavePreXml
            // writes it even if it stays empty.
            foreach (var pair in lstPreEntrust)
            {
                if (pair.Key == usage)
                {
                    return pair.Value;
                }
            }

            var lst = new System.Collections.ObjectModel.ObservableCollection<HangPreBuyModel>();
            lstPreEntrust.Add(usage, lst);
            return lst;
        }

        private const string pathLoad = @"Config\user\UserAccount.xml";
        private const string xpathLoad = "OperatorList/PreOrders/PreOrder";
        private const string xpathSave = "OperatorList/PreOrders";
        private const string strAccount = "Account";
        private const string strApply = "Apply";
        private const string strIsNoName = "IsNoName";
        private const string strStockName = "StockName";
        private const string strTradeAccount = "TradeAccount";
        private const string strStockCode = "StockCode";
        private const string strPrice = "Price";
        private const string strAmount = "Amount";
        private const string strjqNo = "JQNo";
        private const string strjqNum = "JQNum";
        private const string strMarkOrTransfer = "MarkOrTransfer";
        /// <summary>
        /// 从文件中读预约的list,已判空
        /// </summary>
        public static void LoadPreXml()
        {
            // Cleared first, so a missing file, a user without an entry or an exception leaves the
            // dictionary empty or partly filled rather than holding a previous user's lists.
            lstPreEntrust.Clear();
            HSXmlReader hReader = new HSXmlReader();
            try
            {
                XmlDocument doc = DESCryptoService.GetDocument(pathLoad);
                if (doc == null)
                {
                    return;
                }

                hReader.Document = doc;

                var nodeLst = hReader.GetXmlNodeList(xpathLoad);

                foreach (XmlNode node in nodeLst)
                {
                    // Only the first PreOrder whose Account equals GlobalData.UserId is read; the
                    // break then skips any later match. A PreOrder without an Account attribute
                    // throws and ends the load through the catch.
                    if (node.Attributes[strAccount].Value == GlobalData.UserId)
                    {
                        foreach (XmlNode child1 in node.ChildNodes)
                        {
                            // Each child of the user's PreOrder is one usage group; a repeated
                            // Apply value makes Dictionary.Add throw, keeping only the groups
                            // added before it.
                            var usage = child1.Attributes[strApply].Value;
                            var lst = new System.Collections.ObjectModel.ObservableCollection<HangPreBuyModel>();
                            foreach (XmlNode child in child1.ChildNodes)
                            {
                                HangPreBuyModel m = new HangPreBuyModel();
                                // Convert.ToBoolean accepts the True/False text that bool.ToString
                                // writes in SavePreXml; ToInt32 and ToDecimal parse with the
                                // current culture, matching the culture ToString used when saving.
                                m.IsNoName = Convert.ToBoolean(child.Attributes[strIsNoName].Value);
                                m.StockCode = child.Attributes[strStockCode].Value;
                                m.StockName = child.Attributes[strStockName].Value;
                                m.TradeAccount = child.Attributes[strTradeAccount].Value;
                                m.OrderAmount = Convert.ToInt32(child.Attributes[strAmount].Value);
                                m.OrderPrice = Convert.ToDecimal(child.Attributes[strPrice].Value);
                                m.JqNoInfo = Convert.ToString(child.Attributes[strjqNo].Value);//T2
                                m.JqNumInfo = Convert.ToString(child.Attributes[strjqNum].Value);
                                m.MarkOrTransfer = child.Attributes[strMarkOrTransfer].Value;
                                lst.Add(m);
                            }

                            lstPreEntrust.Add(usage, lst);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse or missing-attribute error is only logged; callers get no signal and
                // see whatever was loaded before it.
                UcfContext.LogError(ex.ToString());
            }
        }


        /// <summary>
        /// 存储预约的文件中，已判空
        /// </summary>
        public static void SavePreXml()
        {
            // Without a logged-in user there is no Account to file the orders under, so nothing is
            // written.
            if (string.IsNullOrEmpty(GlobalData.UserId))
            {
                return;
            }

            // A missing document is not created here; the call simply returns without saving.
            XmlDocument doc = DESCryptoService.GetDocument(pathLoad);
            if (doc == null)
            {
                return;
            }

            try
            {
                // Three cases follow: the user already has a PreOrder (its content is rebuilt),
                // PreOrders exists without one for the user (a new PreOrder is appended), or
                // PreOrders is missing (it is created under OperatorList).
                XmlNode root = doc.SelectSingleNode(xpathSave);
                if (root != null)
                {
                    foreach (XmlNode child in root.ChildNodes)
                    {
                        // Matches on the Account attribute; a PreOrder without one throws into the
                        // catch.
                        if (child.Attributes[strAccount].Value == GlobalData.UserId)
                        {
                            for (int i = 0; i < child.ChildNodes.Count; i--, i++)
                            {
                                var item = child.ChildNodes[i];
                                item.ParentNode.RemoveChild(item);
                            }
                            while (child.ChildNodes.Count > 0)
                            {
                                child.ParentNode.RemoveChild(child.ChildNodes[0]);
                            }
                            // Each dictionary key becomes one Orders element with Apply set to the
                            // key, holding one Order per model in list order; null JQNo and JQNum
                            // values are written as empty strings.
                            foreach (var pair in lstPreEntrust)
                            {
                                XmlElement elemApply = doc.CreateElement("Orders");
                                elemApply.SetAttribute(strApply, pair.Key);
                                foreach (HangPreBuyModel m in pair.Value)
                                {
                                    XmlElement elem = doc.CreateElement("Order");
                                    elem.SetAttribute(strStockCode, m.StockCode);
                                    elem.SetAttribute(strStockName, m.StockName);
                                    elem.SetAttribute(strIsNoName, m.IsNoName.ToString());
                                    elem.SetAttribute(strTradeAccount, m.TradeAccount);
                                    elem.SetAttribute(strPrice, m.OrderPrice.ToString());
                                    elem.SetAttribute(strAmount, m.OrderAmount.ToString());
                                    elem.SetAttribute(strjqNo, m.JqNoInfo == null ? string.Empty : m.JqNoInfo.ToString());
                                    elem.SetAttribute(strjqNum, m.JqNumInfo == null ? string.Empty : m.JqNumInfo.ToString());
                                    elem.SetAttribute(strMarkOrTransfer, m.MarkOrTransfer);
                                    elemApply.AppendChild(elem);
                                }
                                child.AppendChild(elemApply);
                            }
                            // Saves and returns at once, so the new-entry code below runs only
                            // when no PreOrder matched the user.
                            XMLOperate.SaveFile(doc, pathLoad);
                            return;
                        }
                    }

                    // First save for this user under an existing PreOrders element.
                    XmlElement elemUserOrder = doc.CreateElement("PreOrder");
                    elemUserOrder.SetAttribute(strAccount, GlobalData.UserId);
                    foreach (var pair in lstPreEntrust)
                    {
                        XmlElement elemApply = doc.CreateElement("Orders");
                        elemApply.SetAttribute(strApply, pair.Key);
                        foreach (HangPreBuyModel m in pair.Value)
                        {
                            XmlElement elem = doc.CreateElement("Order");
                            elem.SetAttribute(strStockCode, m.StockCode);
                            elem.SetAttribute(strStockName, m.StockName);
                            elem.SetAttribute(strIsNoName, m.IsNoName.ToString());
                            elem.SetAttribute(strTradeAccount, m.TradeAccount);
                            elem.SetAttribute(strPrice, m.OrderPrice.ToString());
                            elem.SetAttribute(strAmount, m.OrderAmount.ToString());
                            elem.SetAttribute(strjqNo, m.JqNoInfo == null ? string.Empty : m.JqNoInfo.ToString());
                            elem.SetAttribute(strjqNum, m.JqNumInfo == null ? string.Empty : m.JqNumInfo.ToString());
                            elem.SetAttribute(strMarkOrTransfer, m.MarkOrTransfer);
                            elemApply.AppendChild(elem);
                        }
                        elemUserOrder.AppendChild(elemApply);
                    }
                    root.AppendChild(elemUserOrder);
                    XMLOperate.SaveFile(doc, pathLoad);
                }
                else
                {
                    // If OperatorList is also missing, rootTotal is null and AppendChild throws
                    // into the catch, so nothing is saved.
                    XmlNode rootTotal = doc.SelectSingleNode(@"OperatorList");
                    XmlElement elemOrder = doc.CreateElement("PreOrders");
                    XmlElement elemUserOrder = doc.CreateElement("PreOrder");
                    elemUserOrder.SetAttribute(strAccount, GlobalData.UserId);
                    foreach (var pair in lstPreEntrust)
                    {
                        XmlElement elemApply = doc.CreateElement("Orders");
                        elemApply.SetAttribute(strApply, pair.Key);
                        foreach (HangPreBuyModel m in pair.Value)
                        {
                            XmlElement elem = doc.CreateElement("Order");
                            elem.SetAttribute(strStockCode, m.StockCode);
                            elem.SetAttribute(strStockName, m.StockName);
                            elem.SetAttribute(strIsNoName, m.IsNoName.ToString());
                            elem.SetAttribute(strTradeAccount, m.TradeAccount);
                            elem.SetAttribute(strPrice, m.OrderPrice.ToString());
                            elem.SetAttribute(strAmount, m.OrderAmount.ToString());
                            elem.SetAttribute(strjqNo, m.JqNoInfo == null ? string.Empty : m.JqNoInfo.ToString());
                            elem.SetAttribute(strjqNum, m.JqNumInfo == null ? string.Empty : m.JqNumInfo.ToString());
                            elem.SetAttribute(strMarkOrTransfer, m.MarkOrTransfer);
                            elemApply.AppendChild(elem);
                        }
                        elemUserOrder.AppendChild(elemApply);
                    }
                    elemOrder.AppendChild(elemUserOrder);
                    rootTotal.AppendChild(elemOrder);
                    XMLOperate.SaveFile(doc, pathLoad);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the file may be left as it was.
                UcfContext.LogError(ex.ToString());
            }
        }
        #endregion
        #endregion
    }


}
