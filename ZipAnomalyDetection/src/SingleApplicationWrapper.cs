/*
 * Wraps the Visual Basic application framework to allow only one running instance.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace ZipAnomalyDetection
{
    class SingleApplicationWrapper : WindowsFormsApplicationBase
    {
        public SingleApplicationWrapper()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            base.OnStartup(eventArgs);

            // Returning false stops the framework from running its own message loop afterward.
            return false;
        }
    }
}
