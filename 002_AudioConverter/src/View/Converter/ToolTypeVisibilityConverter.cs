/*
 * Shows a tool's own controls only while that tool (the converter parameter) is selected.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AudioConverter.View.Converter
{
    /// <summary>
    /// 当前工具是参数指定的工具时可见
    /// </summary>
    public class ToolTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
