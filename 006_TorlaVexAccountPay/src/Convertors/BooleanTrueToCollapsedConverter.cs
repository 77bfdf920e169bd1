/*
 * A binding converter that collapses an element when the value is true and shows it when false. A
 * null or non-bool value is collapsed too, and converting back throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TorlaVex.AccountPay.Convertors
{
    public class BooleanTrueToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            if (value is bool v)
            {
                return v ? Visibility.Collapsed : Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
