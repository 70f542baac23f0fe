using System;
using System.Windows;
using Oblano.Collector.Client.Models;
using Oblano.Collector.Client.Views.Windows;

namespace Oblano.Collector.Client
{
    /// <summary>
    /// The client's start: a splash screen while the controllers load, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var status = new SplashScreenModel();
            var splash = new SplashWindow(status);
            splash.Show();

            ClientContext.Subscriptions.Init(status);
            ClientContext.AssortmentController.Init(status);

            MainWindow = new MainWindow();
            MainWindow.Show();
            splash.Close();
        }

        /// <summary>
        /// Shows an error of the work behind the windows, from whatever thread it comes.
        /// </summary>
        internal static void OnError(Exception exception, string message)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var window = new OperationResultWindows();
                window.Begin(message);
                window.SetError(message, exception);
                window.Complete();
            });
        }
    }
}
