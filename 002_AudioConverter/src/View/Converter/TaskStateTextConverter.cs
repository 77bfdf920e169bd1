/*
 * Turns a bound TaskState into localized status text by looking up language keys through
 * CUI.GetLang. It works one way only, so the bindings that use it must be read-only.
 */
using TorlaVex.Tool.Enums;
using TorlaVexUI;
using System;
using System.Windows.Data;

namespace AudioConverter.View.Converter
{
    /// <summary>
    /// 将任务状态转换为显示文本
    /// </summary>
    public class TaskStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
 System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs the bound value to be a TaskState; a null or any other type
            // throws here.
            TaskState state = (TaskState)value;
            switch (state)
            {
                // Complete and Success show the same success text.
                case TaskState.Complete:
                    return CUI.GetLang("ConvertSucceed");
                case TaskState.Success:
                    return CUI.GetLang("ConvertSucceed");
                case TaskState.Fail:
                    return CUI.GetLang("ConvertFail");
                case TaskState.LoadSuccess:
                    return CUI.GetLang("LoadSucceed");
                // Every state not listed above, including any added later, shows the failure text.
                default:
                    return CUI.GetLang("ConvertFail");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack is not supported.");
        }
    }

}
