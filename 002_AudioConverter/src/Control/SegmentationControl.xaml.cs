/*
 * WPF user control code-behind; everything it shows is declared in the paired XAML.
 */
using System.Windows.Controls;

namespace AudioConverter.Control
{
    /// <summary>
    /// SegmentationControl.xaml 的交互逻辑
    /// </summary>
    public partial class SegmentationControl : UserControl
    {
        public SegmentationControl()
        {
            InitializeComponent();
        }
    }
}
