/*
 * Hosts the WPF App inside a single-instance wrapper and returns at once when
 * ExeHelper.TryRunCurrentExeInTempPath reports true. It makes sure TryDeleteCurrentExeDirectory
 * runs once, however the run ends.
 */
using Uninstall.Utils;

namespace Uninstall
{
    class Program
    {
        private static App _app = null;

        [System.STAThreadAttribute()]
        static void Main(string[] args)
        {
            if (ExeHelper.TryRunCurrentExeInTempPath(args))
            {
                return;
            }

            var app = new SingleInstanceAppWrapper();
            app.Startup += SingleInstanceApp_Startup;
            app.Run(args);

            // A null _app means the Startup handler never ran, so App.OnExit never did the cleanup
            // either.
            if (_app == null)
            {
                ExeHelper.TryDeleteCurrentExeDirectory();
            }
        }

        private static void SingleInstanceApp_Startup(object sender, Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            _app = new App();
            _app.InitializeComponent();
            _app.Run();
            e.Cancel = true;
        }
    }
}
