/*
 * Static helpers for a data-grid screen: they turn compact digit strings into clock times and
 * dates, build WPF DataGrid columns from a column-layout configuration, and read typed values out
 * of DataTable rows. DisplayDatagrid looks up a grid in the MyColumnLayout instance by function id
 * and grid name. It then picks a column builder for each visible configured column, ordered by
 * DisplayIndex. The builders share the static alignment styles, which stay null until
 * InitHorAliStyle loads them from application resources, so that call should come before any
 * column is built. Columns named in ProfitLossColumns get a foreground bound through
 * cvtProfitLoss, and the GetT2OutPara family reads ColValue entries from the same layout.
 */
using COM.Constants;
using HSUCF.WPF.Core;
using HSUCF.WPF.Controls;
using HSUCF.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace COM.XmlOperate
{
    public class FormatterHelper
    {      
        /// <summary>
        /// Picks the hour, minute and second split from the string length and pads to hh:mm:ss. For
        /// example "93015" gives "09:30:15" and "905" gives "00:09:05". A length of zero returns
        /// the input unchanged, and a null input throws on the Length check.
        /// </summary>
        public static string DealTime(string time)
        {
            

            // For six or more characters, only the first five or six are read and any longer tail
            // is dropped.
            if (time.Length >= 6)
            {
                // A leading digit above 2 cannot start a two-digit hour, so it is taken as a
                // one-digit hour: "930150" gives "09:30:15". A non-numeric first character makes
                // Convert.ToDecimal throw.
                if (Convert.ToDecimal(time.Substring(0, 1)) > 2)
                {
                    string hour = "0" + time.Substring(0, 1);
                    string minute = time.Substring(1, 2);
                    string second = time.Substring(3, 2);
                    return (hour + ":" + minute + ":" + second);
                }
                else
                {
                    string hour = time.Substring(0, 2);
                    string minute = time.Substring(2, 2);
                    string second = time.Substring(4, 2);
                    return (hour + ":" + minute + ":" + second);
                }
                
            }
            else if (time.Length == 5)
            {

                string hour = "0" + time.Substring(0, 1);
                string minute = time.Substring(1, 2);
                string second = time.Substring(3, 2);
                return (hour + ":" + minute + ":" + second);

            }
            else if (time.Length == 4)
            {
                // Four digits are taken as minutes and seconds with no hour: "1530" gives
                // "00:15:30".
                string hour = "00";
                string minute = time.Substring(0, 2);
                string second = time.Substring(2, 2);
                return (hour + ":" + minute + ":" + second);

            }
            else if (time.Length == 3)
            {

                string hour = "00";
                string minute = "0" + time.Substring(0, 1);
                string second = time.Substring(1, 2);
                return (hour + ":" + minute + ":" + second);
            }
            else if (time.Length == 2)
            {
                // Two digits are seconds only, so "45" gives "00:00:45"; one digit is zero-padded
                // the same way, so "7" gives "00:00:07".
                string hour = "00";
                string minute = "00";
                string second = time.Substring(0, 2);
                return (hour + ":" + minute + ":" + second);
            }
            else if (time.Length == 1)
            {
                string hour = "00";
                string minute = "00";
                string second = "0" + time.Substring(0, 1);
                return hour + ":" + minute + ":" + second;
            }

            return time;
        }
        /// <summary>
        /// Splits an eight-character string 4-2-2 into year-month-day with dashes, with no check
        /// that the parts are valid: "12345678" gives "1234-56-78". Any other length comes back
        /// unchanged, and a null input throws on the Length check.
        /// </summary>
        public static string DealDate(string date)
        {
            if (date.Length == 8)
            {
                string year = date.Substring(0, 4);
                string month = date.Substring(4, 2);
                string day = date.Substring(6, 2);
                return (year + "-" + month + "-" +day);
            }
            return date;
           
        }

        /// <summary>
        /// Maps false to Collapsed rather than Hidden, so a hidden element also gives up its layout
        /// space.
        /// </summary>
        public static Visibility Bool2Visibility(bool visible)
        {
            Visibility vis = Visibility.Visible;
            if (!visible)
            {
                vis = Visibility.Collapsed;
            }
            return vis;
        }

        /// <summary>
        /// Shared cell styles for right, left and centre alignment, filled only by InitHorAliStyle.
        /// Until then String2Horali hands out null, and the columns fall back to the default cell
        /// style.
        /// </summary>
        private static Style rightCell = null;
        private static Style leftCell = null;
        private static Style centerCell = null;

        /// <summary>
        /// Maps an alignment name to one of the shared styles. Any other text, including null,
        /// falls to the centre style.
        /// </summary>
        private static Style String2Horali(string str)
        {
            Style style;
            switch (str)
            {
                case "Left":
                    style = leftCell;
                    break;
                case "Right":
                    style = rightCell;
                    break;
                case "Center":
                    style = centerCell;
                    break;
                default:
                    style = centerCell;
                    break;
            }
            return style;
        }

        /// <summary>
        /// Assigns the three styles in order from the application resources. FindResource throws
        /// when a key is absent; the exception is logged and swallowed. A failure on one key leaves
        /// that field and the ones after it at their previous values.
        /// </summary>
        public static void InitHorAliStyle()
        {
            try
            {
                leftCell = Application.Current.FindResource("leftTradeCell") as Style;
                rightCell = Application.Current.FindResource("rightTradeCell") as Style;
                centerCell = Application.Current.FindResource("centerTradeCell") as Style;
            }
            catch (Exception ex)
            {
                UcfContext.LogError(ex.ToString());

            }
        }

        /// <summary>
        /// Upper bound applied to MaxWidth on the DataGridTextColumn paths. The template-column
        /// path in CreatTextBlockTemplateColumn does not set it.
        /// </summary>
        private static int MaxColunmWidth = 300;
        /// <summary>
        /// One converter instance shared by every column binding. It is attached only when the
        /// column's CoverterPara is not the empty string, and that parameter is passed through as
        /// ConverterParameter.
        /// </summary>
        private static IValueConverter cvtTrade = new COM.XmlOperate.KeyValueCvt.String2TradeValue();
        /// <summary>
        /// Shared converter that turns a profit-loss cell value into the foreground used by all
        /// three profit-loss column paths.
        /// </summary>
        private static IValueConverter cvtProfitLoss = new COM.XmlOperate.KeyValueCvt.ConvertForegroundByProfitLoss();
      


        ///收益负数(两列)显示红色
        readonly static string[] ProfitLossColumns = new string[] { "IncomeBalance", "LatestBalance" };

        /// <summary>
        /// 单元格水平对齐 + 收益颜色（当值 < 0 显示红色）
        /// </summary>
        /// <param name="baseStyle">原有水平对齐的样式（leftCell/centerCell/rightCell）</param>
        /// <param name="columnName">绑定的列名</param>
        /// <param name="alignment">水平对齐方向：Left/Center/Right</param>
        /// <returns>合并后的单元格样式</returns>
        private static Style CreateProfitLossCellStyle(Style baseStyle, string columnName, string alignment)
        {
            // 创建以原有水平对齐样式为基础的新样式
            var cellStyle = new Style(typeof(DataGridCell), baseStyle);

         
            // Unknown or null alignment text leaves the default Center, matching String2Horali's
            // fallback to the centre style.
            HorizontalAlignment hAlign = HorizontalAlignment.Center;
            switch (alignment)
            {
                case "Left":
                    hAlign = HorizontalAlignment.Left;
                    break;
                case "Right":
                    hAlign = HorizontalAlignment.Right;
                    break;
                case "Center":
                    hAlign = HorizontalAlignment.Center;
                    break;
            }

            // Reads the raw column value from the enclosing DataGridRow's Item instead of the
            // cell's displayed text. This lets the colour converter see the source value even
            // though it is bound from inside a nested template.
            var profitBinding = new Binding("Item." + columnName)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                Converter = cvtProfitLoss,
                Mode = BindingMode.OneWay
            };


            // 修改控件模板，确保水平对齐生效
            var profitControlTemplate = new ControlTemplate(typeof(DataGridCell));
            // The replacement template drops the default cell visuals. The Border re-binds the
            // cell's own BorderBrush, BorderThickness and Background so brushes from the base
            // style still paint.
            var profitBorderFactory = new FrameworkElementFactory(typeof(Border));
            profitBorderFactory.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            profitBorderFactory.SetBinding(Border.BorderThicknessProperty, new Binding("BorderThickness") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            profitBorderFactory.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            profitBorderFactory.SetValue(Border.SnapsToDevicePixelsProperty, true);

            // A ContentControl whose Content and ContentStringFormat are bound to the cell's, so
            // the inner DataTemplate below applies to whatever the cell holds.
            var profitContentPresenterFactory = new FrameworkElementFactory(typeof(ContentControl)); // 直接使用ContentControl而不是ContentPresenter
            profitContentPresenterFactory.SetBinding(ContentControl.ContentProperty, new Binding("Content") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            profitContentPresenterFactory.SetBinding(ContentControl.ContentStringFormatProperty, new Binding("ContentStringFormat") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            profitContentPresenterFactory.SetValue(ContentControl.SnapsToDevicePixelsProperty, true);

            // 应用数据模板强制文本样式
            var dataTemplate = new DataTemplate();
            // TextBlock built inside the DataTemplate. Its Text binding resolves against the
            // template's data context, the content passed in by the ContentControl.
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // 关键：为文本添加背景色，让它显示出来

            textBlockFactory.SetValue(TextBlock.BackgroundProperty, Brushes.Transparent);
            // 强制文本换行和截断
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.WrapWithOverflow);
            // Long values wrap where possible and otherwise end in an ellipsis instead of spilling
            // past the cell.
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // NaN is WPF's Auto for Width and Height, so the TextBlock sizes to its text within
            // the cell.
            textBlockFactory.SetValue(TextBlock.HeightProperty,double.NaN);
            textBlockFactory.SetValue(TextBlock.WidthProperty, double.NaN);
            // The alignment is put on the TextBlock itself, because the base style's alignment
            // does not reach through the replaced template.
            textBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, hAlign);
            textBlockFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            // 绑定文本和文本颜色
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            // The colour binding from above drives the text's foreground.
            textBlockFactory.SetBinding(TextBlock.ForegroundProperty, profitBinding);

            // The factories are nested inside out: TextBlock into DataTemplate, template into
            // ContentControl, ContentControl into Border, Border as the template root.
            dataTemplate.VisualTree = textBlockFactory;
            profitContentPresenterFactory.SetValue(ContentControl.ContentTemplateProperty, dataTemplate);
            profitBorderFactory.AppendChild(profitContentPresenterFactory);

            profitControlTemplate.VisualTree = profitBorderFactory;
            // The template setter overrides any template the base style sets, while the base
            // style's other setters still apply.
            cellStyle.Setters.Add(new Setter(Control.TemplateProperty, profitControlTemplate));
            // Also sets the cell's HorizontalContentAlignment so it agrees with the TextBlock's
            // alignment.
            cellStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, hAlign));



            return cellStyle;
        }

        /// <summary>
        /// 绑定功能的输出表格
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="datagridName"></param>
        /// <param name="funcID"></param>
        public static void DisplayDatagrid(ObservableCollection<DataGridColumn> columns, string datagridName, int funcID)
        {
            // The group key is the function id as a decimal string.
            MyColumnLayout columnLayout = MyColumnLayout.CreateInstance();
            MyGroup group = columnLayout.FindGroupByName(funcID.ToString());
            // A missing group or grid returns without touching the collection, leaving the grid
            // with whatever columns it already had.
            if (group== null)
            {
                return;
            }
            MyGrid grid = group.FindGridByName(datagridName);
            if (grid == null || grid.ColumnList ==null)
            {
                return;
            }

            // OrderBy is stable, so columns with the same DisplayIndex keep their configured
            // order.
            var columnList = grid.ColumnList.OrderBy(b => { return b.DisplayIndex; });

            foreach (var item in columnList)
            {
                // Invisible columns are skipped, not added hidden, so they do not exist in the
                // DataGrid at all.
                if (item.Visible)
                {
                    DataGridColumn column;
                    // Every column type not listed falls back to a read-only text column.
                    switch (item.ColumnType)
                    {
                        case ColType.TextBlock:
                            column = CreatTextBlockColumn(item);
                            break;
                        case ColType.Button:
                            column = CreatButtonColumn(item);
                            break;
                        case ColType.CheckBox:
                            column = CreatCheckBoxColumn(item);
                            break;
                        case ColType.TextBox:
                            column = CreatTextBoxColumn(item);
                            break;
                        default:
                            column = CreatTextBlockColumn(item);
                            break;
                    } 
                    // Appends without clearing, so a second call on the same collection adds a
                    // second set of columns.
                    columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Template column with a check box two-way bound to the configured column. Sorting is
        /// turned off because a template column has no sort path here.
        /// </summary>
        private static DataGridColumn CreatCheckBoxColumn(MyGrid.Column item)
        {            
            var cellTemplate = new DataTemplate();
            var binding = new Binding(item.ColName);
            binding.Mode = BindingMode.TwoWay;
            // PropertyChanged writes each toggle back to the row right away, without waiting for
            // the cell to lose focus.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            var checkBoxFactory = new FrameworkElementFactory(typeof(HsCheckBox));
             checkBoxFactory.SetValue(HsCheckBox.IsCheckedProperty, binding);
            cellTemplate.VisualTree = checkBoxFactory;
            return new DataGridTemplateColumn
            {
                Width = item.Width,
             
                CanUserSort = false,
                CellTemplate = cellTemplate
            };
        }

        private static DataGridColumn CreatTextBoxColumn(MyGrid.Column item)
        {
            var cellTemplate = new DataTemplate();
            var binding = new Binding(item.ColName);
            binding.Mode = BindingMode.TwoWay;
            // LostFocus writes the edited text back to the row only when the box loses focus, not
            // on each keystroke.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            var editTextFactory = new FrameworkElementFactory(typeof(HsTextBox));
            editTextFactory.SetValue(TextBox.TextProperty, binding);       
            cellTemplate.VisualTree = editTextFactory;
            return new DataGridTemplateColumn
            {
                 Width = item.Width,
                 Header = item.HeaderText,
                 CanUserSort = false,
                 CellTemplate = cellTemplate
            };
        }

        /// <summary>
        /// Template column showing the column value as the button's content, one-way, with the
        /// button as wide as the configured column width.
        /// </summary>
        private static DataGridColumn CreatButtonColumn(MyGrid.Column item)
        {
            var cellTemplate = new DataTemplate();
            var binding  = new Binding(item.ColName);
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            var buttonFactory = new FrameworkElementFactory(typeof(HsButton));
            buttonFactory.SetValue(ContentControl.ContentProperty, binding);
            buttonFactory.SetValue(TextBox.WidthProperty, item.Width);
            cellTemplate.VisualTree = buttonFactory;
            return new DataGridTemplateColumn
            {
                Width = item.Width,
                Header = item.HeaderText,
                CanUserSort = false,
                CellTemplate = cellTemplate
            };
        }

        /// <summary>
        /// Text column variant that colours profit-loss columns through CreateProfitLossCellStyle,
        /// which builds a full custom cell template from the alignment style.
        /// </summary>
        private static DataGridColumn CreatTextBlockColumnWithProfitCellStyle(MyGrid.Column item)
        {
            DataGridTextColumn textColumns = new DataGridTextColumn();
            textColumns.Width = item.Width;
            textColumns.MaxWidth = MaxColunmWidth;
            textColumns.Header = item.HeaderText;
            var style = String2Horali(item.Halignment);
            //负数收益（两列）显示红色
            if (Array.IndexOf(ProfitLossColumns, item.ColName) >= 0)
            {
                // 创建自定义样式：继承水平对齐样式，添加颜色和模板逻辑
                var profitStyle = CreateProfitLossCellStyle(style, item.ColName, item.Halignment);
                textColumns.CellStyle = profitStyle;
            }
            else
            {
                textColumns.CellStyle = style;
            }

            if(!item.CanSort)
            {
                textColumns.CanUserSort = false;
            }
            Binding b = new Binding(item.ColName);
            // A null CoverterPara also passes this test, so the converter is attached with a null
            // parameter.
            if (item.CoverterPara != string.Empty)
            {
                b.Converter = cvtTrade;
                b.ConverterParameter = item.CoverterPara;
            }
            b.Mode = BindingMode.OneWay;
            // StringFormat is applied to the converter's output when a converter is attached, or
            // to the raw value when none is.
            b.StringFormat = item.DisplayFormat;
            textColumns.Binding = b;
            return textColumns;
        }


        /// <summary>
        /// Builds a profit-loss column as a template column with a coloured TextBlock. Every other
        /// column becomes a plain bound text column.
        /// </summary>
        private static DataGridColumn CreatTextBlockTemplateColumn(MyGrid.Column item)
        {
            //样式写到TextBlock
            //如果是收益收益（两列）：添加TextBlock的Foreground绑定负数（红色）
            if (Array.IndexOf(ProfitLossColumns, item.ColName) >= 0)
            {
                // DataGridTemplateColumn + 垂直对齐模板 + TextBlock的Foreground绑定样式
                var textColumn = new DataGridTemplateColumn();
                textColumn.Width = item.Width;
                textColumn.Header = item.HeaderText;
                // A template column has no Binding to sort by, so the sort path is given
                // explicitly.
                textColumn.SortMemberPath = item.ColName; // 保留排序功能

                // 垂直对齐模板（居中）
                var cellTemplate = new DataTemplate();
                var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));

                // 绑定文本 + 格式化 + 转换器
                Binding textBinding = new Binding(item.ColName);
                // Same converter rule as the text columns: attached whenever CoverterPara is not
                // exactly the empty string.
                if (item.CoverterPara != string.Empty)
                {
                    textBinding.Converter = cvtTrade;
                    textBinding.ConverterParameter = item.CoverterPara;
                }
                textBinding.StringFormat = item.DisplayFormat;
                textBlockFactory.SetBinding(TextBlock.TextProperty, textBinding);

                // TextBlock的Foreground绑定样式设置的转换器（负数转红色）
                Binding foregroundBinding = new Binding(item.ColName);
                // The colour binding uses the column path against the row item, the template's
                // data context, so it sees the raw value rather than the formatted text.
                foregroundBinding.Converter = cvtProfitLoss;
                textBlockFactory.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);

                // 垂直对齐（强制居中）
                textBlockFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                // Four units of horizontal padding keep the text off the cell borders.
                textBlockFactory.SetValue(TextBlock.MarginProperty, new Thickness(4, 0, 4, 0));
                // Same mapping as String2Horali, with anything other than Left or Right centred.
                HorizontalAlignment hAlign = HorizontalAlignment.Center;
                if (item.Halignment == "Left")
                {
                    hAlign = HorizontalAlignment.Left;
                }
                else if (item.Halignment == "Right")
                {
                    hAlign = HorizontalAlignment.Right;
                }
                textBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty,hAlign);

                cellTemplate.VisualTree = textBlockFactory;
                textColumn.CellTemplate = cellTemplate;

                // 单元格水平对齐
                textColumn.CellStyle = String2Horali(item.Halignment);

                // 排序开关
                if (!item.CanSort)
                {
                    textColumn.CanUserSort = false;
                }

                return textColumn;

            }
            else
            {

                // Non-profit columns are built exactly as in CreatTextBlockColumn's non-profit
                // branch.
                DataGridTextColumn textColumns = new DataGridTextColumn();
                textColumns.Width = item.Width;
                textColumns.MaxWidth = MaxColunmWidth;
                textColumns.Header = item.HeaderText;

                textColumns.CellStyle = String2Horali(item.Halignment);


                if (!item.CanSort)
                {
                    textColumns.CanUserSort = false;
                }

                Binding b = new Binding(item.ColName);
                if (item.CoverterPara != string.Empty)
                {
                    b.Converter = cvtTrade;
                    b.ConverterParameter = item.CoverterPara;
                }
                b.Mode = BindingMode.OneWay;
                b.StringFormat = item.DisplayFormat;
                textColumns.Binding = b;
                return textColumns;
            }
            
        }

        /// <summary>
        /// The text-column builder DisplayDatagrid uses for TextBlock and unknown column types.
        /// </summary>
        private static DataGridColumn CreatTextBlockColumn(MyGrid.Column item)
        {
            DataGridTextColumn textColumns = new DataGridTextColumn();
            textColumns.Width = item.Width;
            textColumns.MaxWidth = MaxColunmWidth;
            textColumns.Header = item.HeaderText;
            var style = String2Horali(item.Halignment);
            //负数收益（两列）显示红色
            if (Array.IndexOf(ProfitLossColumns, item.ColName) >= 0)
            {
                // The derived style keeps the base alignment style's setters and adds the colour
                // and template.
                var profitStyle = new Style(typeof(DataGridCell), style);
                // This binding resolves against the cell's data context, the row item, so the
                // converter gets the raw column value.
                var profitBinding = new Binding(item.ColName);
                profitBinding.Converter = cvtProfitLoss;
                // The foreground set on the cell is inherited by the generated TextBlock that
                // shows the value.
                profitStyle.Setters.Add(new Setter(DataGridCell.ForegroundProperty, profitBinding));    // 添加红色的setter

                // The replacement template re-binds the cell's background and border brushes so
                // they still paint.
                var profitControlTemplate = new ControlTemplate(typeof(DataGridCell));
                var profitBorderFactory = new FrameworkElementFactory(typeof(Border));
                profitBorderFactory.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
                profitBorderFactory.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
                profitBorderFactory.SetBinding(Border.BorderThicknessProperty, new Binding("BorderThickness") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
                profitBorderFactory.SetValue(Border.SnapsToDevicePixelsProperty, true);
                // A ContentPresenter shows the column's generated text element as it is.
                var profitContentPresenterFactory = new FrameworkElementFactory(typeof(ContentPresenter));
                // Centred vertically, since the replaced template would otherwise place the text
                // at the top.
                profitContentPresenterFactory.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);

                HorizontalAlignment hAlign = HorizontalAlignment.Center;
                if (item.Halignment == "Left")
                {
                    hAlign = HorizontalAlignment.Left;
                }
                else if (item.Halignment == "Right")
                {
                    hAlign = HorizontalAlignment.Right;
                }
                // Alignment is placed on the presenter because the base style's alignment does not
                // carry into the new template.
                profitContentPresenterFactory.SetValue(ContentPresenter.HorizontalAlignmentProperty, hAlign);


                // Horizontal padding matching the template-column path.
                profitContentPresenterFactory.SetValue(ContentPresenter.MarginProperty, new Thickness(4, 0, 4, 0));

                profitBorderFactory.AppendChild(profitContentPresenterFactory);
                profitControlTemplate.VisualTree = profitBorderFactory;
                profitStyle.Setters.Add(new Setter(Control.TemplateProperty, profitControlTemplate));

                textColumns.CellStyle = profitStyle;
            }
            else
            {
                textColumns.CellStyle = style;
            }
           
            if (!item.CanSort)
            {
                textColumns.CanUserSort = false;
            }
            // Display binding: one-way, optional shared converter, then the configured
            // StringFormat.
            Binding b = new Binding(item.ColName);
            if (item.CoverterPara != string.Empty)
            {
                b.Converter = cvtTrade;
                b.ConverterParameter = item.CoverterPara;
            }
            b.Mode = BindingMode.OneWay;
            b.StringFormat = item.DisplayFormat;
            textColumns.Binding = b;
            return textColumns;
        }


        /// <summary>
        /// Unlike GetGrid, this maps funcID through T2FuncPara.GetT2FunctionID before looking up
        /// the group. A missing group, grid or column list throws NullReferenceException. A missing
        /// column name returns null.
        /// </summary>
        public static string GetT2OutPara(int funcID,  string attr, string datagridName)
        {
            string strValue = null;
            var columnLayout = MyColumnLayout.CreateInstance();
            var functionId = T2FuncPara.GetT2FunctionID(funcID);
            MyGrid.Column column = columnLayout.FindGroupByName(functionId.ToString()).FindGridByName(datagridName).ColumnList.
                FirstOrDefault(t => t.ColName == attr);

            if (column != null)
            {
                strValue = column.ColValue;
            }
            return strValue;
        }

        /// <summary>
        /// Uses funcID as the group name without mapping. It returns null when the grid name is
        /// absent, and throws when the group is absent.
        /// </summary>
        public static MyGrid GetGrid(int funcID, string datagridName)
        {
            var columnLayout = MyColumnLayout.CreateInstance();
            MyGrid grid = columnLayout.FindGroupByName(funcID.ToString()).FindGridByName(datagridName);
            return grid;
        }

        /// <summary>
        /// Returns null for a null name or an unmatched name. When several columns share a name,
        /// the first one wins.
        /// </summary>
        public static string GetT2OutPara(MyGrid targetGrid, string attrName)
        {
            string strValue = null;
            if (attrName != null)
            {
                MyGrid.Column column = targetGrid.ColumnList.FirstOrDefault(t => t.ColName == attrName);
                if (column != null)
                {
                    strValue = column.ColValue;
                }
            }
            return strValue;
        }

        /// <summary>
        /// Yields one entry per requested name, with the empty string for names not in the grid. A
        /// name repeated in listAttr makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetT2OutParaDic(int funcID, string datagridName, IEnumerable<string> listAttr)
        {
            Dictionary<string, string> dicAttr = new Dictionary<string, string>();
            MyGrid grid = GetGrid(funcID, datagridName);
            foreach (var item in listAttr)
            {
                MyGrid.Column column = grid.ColumnList.FirstOrDefault(t => t.ColName == item);
                if (column != null)
                {
                    dicAttr.Add(item, column.ColValue);
                }
                else
                {
                    dicAttr.Add(item, string.Empty);
                }
            }
            return dicAttr;
        }

        /// <summary>
        /// Yields an entry for every configured column name. Two columns with the same ColName make
        /// the second Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetT2OutParaDic(int funcID, string datagridName)
        {
            Dictionary<string, string> dicAttr = new Dictionary<string, string>();
            MyGrid grid = GetGrid(funcID, datagridName);
            foreach (var item in grid.ColumnList.Select(x => x.ColName))
            {
                MyGrid.Column column = grid.ColumnList.FirstOrDefault(t => t.ColName == item);
                if (column != null)
                {
                    dicAttr.Add(item, column.ColValue);
                }
                else
                {
                    dicAttr.Add(item, string.Empty);
                }
            }
            return dicAttr;
        }

        /// <summary>
        /// Headers of visible columns in configuration order, not DisplayIndex order as
        /// DisplayDatagrid uses.
        /// </summary>
        public static List<string> GetDataName(int funcID, string datagridName)
        {
            List<string> listString = new List<string>();
            MyGrid grid = GetGrid(funcID, datagridName);
            foreach (var item in grid.ColumnList)
            {
                if (item.Visible)
                {
                    listString.Add(item.HeaderText);
                }
            }
            return listString;
        }

        /// <summary>
        /// Returns the empty string for an empty name or a column the table lacks. DBNull values
        /// also come back empty, because DBNull.ToString returns an empty string.
        /// </summary>
        public static string GetColStringValue(DataTable dt, DataRow row, string colName)
        {
            string strValue = string.Empty;
            if (colName != string.Empty && dt.Columns.Contains(colName))
            {
                strValue = row[colName].ToString();
            }
            return strValue;
        }

        /// <summary>
        /// Gives 0 when the column is missing or its text does not parse as a decimal in the
        /// current culture. TryParse sets the out value to 0 on failure.
        /// </summary>
        public static decimal GetColDecimalValue(DataTable dt, DataRow row, string colName)
        {
            decimal dcmValue = 0;
            if (dt.Columns.Contains(colName))
            {
                decimal.TryParse(row[colName].ToString(), out dcmValue);
            }
            return dcmValue;
        }

        /// <summary>
        /// 返回带 % 的格式化字符串（多少位小数）直接显示出百分比格式
        /// </summary>
        public static string GetColPercentString(DataTable dt, DataRow row, string colName, int decimalPlaces = 0)
        {
            // Null or empty input and a missing column give an empty string rather than an error.
            if (dt == null || row == null || string.IsNullOrEmpty(colName))
                return string.Empty;

            if (!dt.Columns.Contains(colName))
                return string.Empty;

            decimal value;
            // 尝试将值转换为十进制数
            if (!decimal.TryParse(row[colName].ToString(), out value))
                return string.Empty; // 解析失败

            decimal percentValue = value * 100;  //如果是 0.2，乘以100 后 = 20
            // The "F" format with the given count of decimals: with decimalPlaces 2, 0.1234
            // becomes 12.34 and yields "12.34%".
            string format = "F" + decimalPlaces;
            return percentValue.ToString(format) + "%";
        }


        /// <summary>
        /// A missing column, unparsable text and a genuine zero all give 0 and are then replaced by
        /// defaultValue while isUseDefault is true. For example "0" gives 1, "5" gives 5, and "2.5"
        /// fails int.TryParse and gives 1.
        /// </summary>
        public static int GetColIntValue(DataTable dt, DataRow row, string colName, int defaultValue = 1, bool isUseDefault = true)
        {
            int intValue = 0;
            if (dt.Columns.Contains(colName))
            {
                int.TryParse(row[colName].ToString(), out intValue);
            }
            if (intValue == 0 && isUseDefault)
                intValue = defaultValue;
            return intValue;
        }
    }

}
