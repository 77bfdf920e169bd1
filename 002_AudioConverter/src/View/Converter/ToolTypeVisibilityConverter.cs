/*
 * Shows a tool's own controls only while that tool (the converter parameter, or one of the tool
 * names in a comma-separated parameter) is selected.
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
            return Equals(value, parameter) || parameter is string tools && Array.IndexOf(tools.Split(','), value?.ToString()) >= 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
