using COM.Model;
using COM.Model.TradeModel;
using HSUCF.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using HSUCF.WPF.Core;

namespace COM.XmlOperate
{
    /// <summary>
    /// Says which plugin and function a grid uses, and where its column layout is kept in XML.
    /// </summary>
    public class StockColumns
    {
        /// <summary>
        /// 插件号
        /// </summary>
        public int PlugType
        {
            get;
            set;
        }

        /// <summary>
        /// 功能号
        /// </summary>
        public int FuncType
        {
            get;
            set;
        }

        /// <summary>
        /// xml文件地址,在bin下的相对路径
        /// </summary>
        public string XmlPath
        {
            get;
            set;
        }

        /// <summary>
        /// xml中对应的xpath
        /// </summary>
        public string NodePath
        {
            get;
            set;
        }

        public Dictionary<string, string> GridHeader//grid固定的列
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Reads menu entries from the menu files and writes configuration documents back.
    /// </summary>
    public class XMLOperate
    {
        public static XMLOperate Instance { get; } = new XMLOperate();

        /// <summary>
        /// One Func element: its ID, its IsVisible flag (true or false) and its own Func elements
        /// as children, read the same way with this node as their parent.
        /// </summary>
        public MenuInfo GetMenuFromXmlNode(XmlNode node, XmlNode parentNode)
        {
            MenuInfo menu = new MenuInfo();
            menu.ID = System.Convert.ToInt32(node.Attributes["ID"].Value);
            menu.IsVisible = FormatterHelper.Bool2Visibility(System.Convert.ToBoolean(node.Attributes["IsVisible"].Value));
            menu.Children = new List<MenuInfo>();
            foreach (XmlNode child in node.SelectNodes("Func"))
            {
                menu.Children.Add(GetMenuFromXmlNode(child, node));
            }
            return menu;
        }

        /// <summary>
        /// Writes the document to the path that DESCryptoService.GetDocument reads it from.
        /// </summary>
        public static void SaveFile(XmlDocument doc, string path)
        {
            doc.Save(path);
        }
    }

    public class TradeKeyValueModel
    {
        public string Name
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }

    public class TradeKeyValues
    {
        /// <summary>
        /// Entries are only ever appended. Loading twice keeps duplicates, and a lookup returns the
        /// first entry that matches.
        /// </summary>
        private static List<TradeKeyValueModel> listTradeKeyValues = new List<TradeKeyValueModel>();//xml-trade-keyvalue,第一级为名称，第二级为key value

        /// <summary>
        /// Adds an entry to the same list that lookups search. It is not checked against entries
        /// already there.
        /// </summary>
        public static void Add2Ex(TradeKeyValueModel model)
        {
            listTradeKeyValues.Add(model);
        }
        public static void LoadTradeKeyValuesFromXml(string xmlPath)
        {
            var hRead = new HSXmlReader();

            XmlDocument doc = DESCryptoService.GetDocument(xmlPath);

            if (doc == null)
            {
                return;
            }

            hRead.Document = doc;
            // Each KeyValues element supplies the Name shared by all its children, and every child
            // element must carry Key and Value attributes.
            var keyList = hRead.GetXmlNodeList("trade/KeyValues");
            foreach (XmlNode keyNode in keyList)
            {
                string name = keyNode.Attributes["Name"].Value;

                foreach (XmlNode node in keyNode.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element) continue;
                    TradeKeyValueModel m = new TradeKeyValueModel();
                    m.Name = name;
                    m.Key = node.Attributes["Key"].Value;
                    m.Value = node.Attributes["Value"].Value;
                    listTradeKeyValues.Add(m);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when nothing matches, so a missing entry looks the same as a
        /// configured empty value.
        /// </summary>
        public static string GetDictionValue(string name, string key)
        {
            var model = listTradeKeyValues.FirstOrDefault(t => t.Name == name && t.Key == key);
            string value = string.Empty;
            if (model != null)
            {
                value = model.Value;
            }

            return value;
        }
    }
}
