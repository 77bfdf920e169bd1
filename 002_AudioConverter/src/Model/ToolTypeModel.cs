/*
 * One entry of the main window's tool list: its icons (normal and selected), its tool and its text.
 */
using System.Windows.Media;

namespace AudioConverter.Model
{
    /// <summary>
    /// 功能工具
    /// </summary>
    public class ToolTypeModel
    {
        public ImageSource ToolImage { get; set; }

        public ImageSource CheckToolImage { get; set; }

        public ToolTypeEnum ToolType { get; set; }

        public string ToolTypeDec { get; set; }
    }
}
