/*
 * Binding converter that prefixes a user name with a label for the distribution channel in
 * AccountConfig.PackageChanne and returns the name unchanged for other channels; converting back
 * always throws.
 */
using Torlavex.AppBase.Consts;
using Torlavex.Models.App;
using TorlaVex.Config;
using System;
using System.Globalization;
using System.Windows.Data;


namespace TorlaVex.AccountPay.View.Convert
{
    public class UserNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.Evritra://联想
                    // The cast throws for non-string values; a null name yields only the prefix
                    // and dash, such as "Evritra-".
                    return "Evritra" + "-" + (string)value;
                case PublishPlatform.So:
                    return "360" + "-" + (string)value;
                default:
                    return (string)value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
