/*
 * A binding converter that shows an element for true and collapses it for false. Unlike its
 * inverse, a null or non-bool value leaves the element visible, and converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TorlaVex.AccountPay.Convertors
{
    public class BooleanTrueToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is bool v)
            {
                return v ? Visibility.Visible : Visibility.Collapsed;
            }
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
