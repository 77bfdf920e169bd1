/*
 * Code-behind that hands the view's events to the AddFileProgressViewModel held in DataContext:
 * Loaded starts the file-adding run, and the cancel text and close image send their clicks to the
 * matching commands.
 */
using AudioConverter.ViewModel;
using System.Windows.Controls;
namespace AudioConverter.View
{
    /// <summary>
    /// AddFileProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class AddFileProgressView : UserControl
    {
        /// <summary>
        /// DataContext must hold an AddFileProgressViewModel before the handlers below run, because
        /// the cast yields null otherwise. The parameterless constructor leaves setting it to the
        /// caller.
        /// </summary>
        private AddFileProgressViewModel ViewModel => DataContext as AddFileProgressViewModel;
        public AddFileProgressView()
        {
            InitializeComponent();
            Loaded += AddFileProgressView_Loaded;
        }
        public AddFileProgressView(AddFileProgressViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += AddFileProgressView_Loaded;
        }

        private void AddFileProgressView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.LoadedCommand.Execute(null);
        }

        private void CancelBtn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.CancelCommand.Execute(null);
        }

        private void CloseImg_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }
}
