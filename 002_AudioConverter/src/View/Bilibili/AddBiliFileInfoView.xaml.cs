/*
 * Code-behind for the video-picker view. It sends the Loaded event and the close and refresh
 * clicks to AddBiliFileInfoViewModel commands. Selection, select-all and confirm are bound to
 * commands directly in XAML.
 */
using AudioConverter.ViewModel;
using System.Windows.Controls;
namespace AudioConverter.View.Bilibili
{
    /// <summary>
    /// AddBiliFileInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class AddBiliFileInfoView : UserControl
    {
        /// <summary>
        /// DataContext must be an AddBiliFileInfoViewModel by the time Loaded fires, because the
        /// handlers dereference this without a null check.
        /// </summary>
        private AddBiliFileInfoViewModel ViewModel => this.DataContext as AddBiliFileInfoViewModel;
        public AddBiliFileInfoView()
        {
            InitializeComponent();
            this.Loaded += AddBiliFileInfoView_Loaded;
        }

        private void AddBiliFileInfoView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ViewModel.LoadedCommand.Execute(null);
        }

        private void CloseImg_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ViewModel.CloseCommand.Execute(null);
        }

        private void RefreshBtn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ViewModel.RefreshCommand.Execute(null);
        }
    }
}
