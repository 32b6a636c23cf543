using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace COM.XmlOperate.KeyValueCvt
{
    /// <summary>
    /// Shows a code as its text from the dictionary named by the converter parameter. One-way.
    /// </summary>
    public class String2TradeValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TradeKeyValues.GetDictionValue(parameter as string, value == null ? null : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Red for a negative number; any other value leaves the foreground alone. One-way.
    /// </summary>
    public class ConvertForegroundByProfitLoss : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal number;
            if (value != null && decimal.TryParse(value.ToString(), out number) && number < 0)
            {
                return Brushes.Red;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
