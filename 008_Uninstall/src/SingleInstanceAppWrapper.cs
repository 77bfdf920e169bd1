/*
 * Application base with single-instance mode turned on, so the program runs only once at a time.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace Uninstall
{
    public class SingleInstanceAppWrapper : WindowsFormsApplicationBase
    {
        public SingleInstanceAppWrapper()
        {
            this.IsSingleInstance = true;
        }
    }
}
