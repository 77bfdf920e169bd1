/*
 * The main window. Its view model is created once the window exists, because it registers the
 * window for dropped files. Clicks on the title count towards opening the developer window.
 */
using AudioConverter.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace AudioConverter
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel r_viewModel;

        public MainWindow()
        {
            InitializeComponent();
            Application.Current.MainWindow = this;
            DataContext = r_viewModel = new MainViewModel();
        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            r_viewModel.ClickNum++;
            r_viewModel.OpenKeyCommand.Execute(null);
        }
    }
}
