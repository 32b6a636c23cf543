/*
 * Reads the grid column layouts into a tree of groups, grids and columns, which callers walk by
 * name: FindGroupByName, then FindGridByName, then ColumnList. The file is parsed on the first
 * CreateInstance call, and every later call returns that same object. Each level builds its
 * children in its constructor from the child XML elements, so the whole tree exists once
 * CreateInstance returns.
 */
using COM.Constants;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace COM.XmlOperate
{
    /// <summary>
    /// The grid column layouts of Config/sys/ColumnLayout.xml: Group elements named by function
    /// number, holding Grid elements named by data grid, holding Column elements in display order.
    /// The file is read once.
    /// </summary>
    public class MyColumnLayout
    {
        private const string layoutPath = @"Config/sys/ColumnLayout.xml";

        /// <summary>
        /// Shared by every caller; it is set before the file is read, so a missing or malformed
        /// file leaves it with no groups, and loading is never retried.
        /// </summary>
        private static MyColumnLayout instance = null;

        private readonly List<MyGroup> groups = new List<MyGroup>();

        public static MyColumnLayout CreateInstance()
        {
            if (instance == null)
            {
                instance = new MyColumnLayout();
                XmlDocument doc = DESCryptoService.GetDocument(layoutPath);
                if (doc != null)
                {
                    foreach (XmlElement group in doc.SelectNodes("ColumnLayout/Group"))
                    {
                        instance.groups.Add(new MyGroup(group));
                    }
                }
            }
            return instance;
        }

        public MyGroup FindGroupByName(string name)
        {
            // Returns null when no group matches. When names repeat, the first group in file order
            // wins.
            return groups.FirstOrDefault(g => g.Name == name);
        }
    }

    public class MyGroup
    {
        private readonly List<MyGrid> grids = new List<MyGrid>();

        public MyGroup(XmlElement node)
        {
            Name = node.GetAttribute("Name");
            foreach (XmlElement grid in node.SelectNodes("Grid"))
            {
                grids.Add(new MyGrid(grid));
            }
        }

        public string Name { get; set; }

        public MyGrid FindGridByName(string name)
        {
            // Like FindGroupByName: the first match in file order, or null.
            return grids.FirstOrDefault(g => g.Name == name);
        }
    }

    public class MyGrid
    {
        public MyGrid(XmlElement node)
        {
            Name = node.GetAttribute("Name");
            // Keeps the Column elements in file order. DisplayIndex is read but not used to sort.
            ColumnList = node.SelectNodes("Column").Cast<XmlElement>().Select(c => new Column(c)).ToList();
        }

        public string Name { get; set; }

        public List<Column> ColumnList { get; set; }

        /// <summary>
        /// One column; a missing number or flag reads as 0 or false.
        /// </summary>
        public class Column
        {
            public Column(XmlElement node)
            {
                // Attr gives null for an absent attribute, and the conversions below turn null
                // into their zero values.
                ColName = Attr(node, "ColName");
                ColValue = Attr(node, "ColValue");
                HeaderText = Attr(node, "HeaderText");
                Halignment = Attr(node, "Halignment");
                // The only text field that defaults to empty instead of null, so callers can test
                // it without a null check.
                CoverterPara = Attr(node, "CoverterPara") ?? string.Empty;
                DisplayFormat = Attr(node, "DisplayFormat");
                // InvariantCulture makes "80.5" read as 80.5 in any locale. Null gives 0, and text
                // that is not a number throws FormatException.
                Width = Convert.ToDouble(Attr(node, "Width"), CultureInfo.InvariantCulture);
                DisplayIndex = Convert.ToInt32(Attr(node, "DisplayIndex"), CultureInfo.InvariantCulture);
                // Accepts "True" or "true" in any case. Null gives false, and other text such as
                // "1" throws FormatException.
                Visible = Convert.ToBoolean(Attr(node, "Visible"));
                CanSort = Convert.ToBoolean(Attr(node, "CanSort"));
                ColType columnType;
                // Case-sensitive. A missing or unknown name leaves the default TextBlock, and a
                // numeric string such as "2" gives CheckBox.
                Enum.TryParse(Attr(node, "ColumnType"), out columnType);
                ColumnType = columnType;
            }

            private static string Attr(XmlElement node, string name)
            {
                return node.HasAttribute(name) ? node.GetAttribute(name) : null;
            }

            public string ColName { get; set; }

            /// <summary>
            /// The T2 reply field that feeds the column.
            /// </summary>
            public string ColValue { get; set; }

            public string HeaderText { get; set; }

            public string Halignment { get; set; }

            /// <summary>
            /// The dictionary name for the String2TradeValue converter, empty for none.
            /// </summary>
            public string CoverterPara { get; set; }

            public string DisplayFormat { get; set; }

            public double Width { get; set; }

            public int DisplayIndex { get; set; }

            public bool Visible { get; set; }

            public bool CanSort { get; set; }

            public ColType ColumnType { get; set; }
        }
    }
}
