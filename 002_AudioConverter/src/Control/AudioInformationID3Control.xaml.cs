/*
 * Code-behind for a WPF user control whose content is declared in XAML.
 */
using System.Windows.Controls;

namespace AudioConverter.Control
{
    /// <summary>
    /// AudioInformationID3Control.xaml 的交互逻辑
    /// </summary>
    public partial class AudioInformationID3Control : UserControl
    {
        public AudioInformationID3Control()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
