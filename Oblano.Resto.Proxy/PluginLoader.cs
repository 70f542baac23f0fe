/*
 * Starts the plugin's remote services once the cash server has created its models, after first
 * sending all log output to a file under the common application data folder. The logging setup
 * must come first so that a failure in starting any of the four services can be written to that
 * file. Such a failure is logged and, when a main window is ready, shown in a message box. The
 * other plugin callbacks are left empty.
 */
namespace Oblano.Resto.Proxy
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows;

    using global::Resto.CashServer.Plugins;

    using NLog;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    using Remote;

    using Services;

    using Shared.Contracts.Resto;

    public class PluginLoader : ICashServerPluginContext
    {
        /// <summary>
        /// Null when no WPF application exists in the process or when it has no main window yet.
        /// </summary>
        private static Window MainWindow => Application.Current?.MainWindow;

        public void AfterModelsCreated(IServiceProvider serviceProvider)
        {
            try
            {
                var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                var filePath = Path.Combine(programData, "Oblano", "Exchange", "logs", "exchange.resto.log");

                const string LOG_LAYOUT = "${longdate} ${logger} ${message} ${exception:format=tostring}";

                var loggingConfiguration = new LoggingConfiguration();

                var fileTarget = new FileTarget
                                     {
                                         Name = "logfile", CreateDirs = true, FileName = filePath, Layout = LOG_LAYOUT
                                     };

                // The "*" pattern with Trace as the lowest level sends the messages of every
                // logger, at every level, to the file.
                loggingConfiguration.LoggingRules.Add(new LoggingRule("*", LogLevel.Trace, fileTarget));

                LogManager.Configuration = loggingConfiguration;

                // Each call pairs an implementation type with the contract it serves; an exception
                // from any call skips the calls after it.
                RemoteServiceFactory.StartTransientService(typeof(FrontEntitiesService), typeof(IFrontCommonService), true);

                RemoteServiceFactory.StartTransientService(typeof(SessionsService), typeof(IFrontSessionService), true);

                RemoteServiceFactory.StartTransientService(typeof(AssortmentService), typeof(IFrontAssortmentService), true);

                RemoteServiceFactory.StartTransientService(typeof(OrderProcessingService), typeof(IFrontOrderProcessingService), true);
            }
            catch (Exception exception)
            {
                // Logging or showing the error can itself throw, and this inner try keeps that
                // exception from leaving the callback.
                try
                {
                    LogManager.GetCurrentClassLogger().Error(exception, "Services are not started");
                    ShowError(exception);
                }
                catch (Exception)
                {
                    // Where there are no windows the exception is only logged.
                }
            }
        }

        /// <summary>
        /// A message box is shown only once the main window exists and is initialized. Otherwise
        /// the exception is only in the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowError(Exception exception)
        {
            // The null-coalescing false treats a missing window the same as an uninitialized one.
            if (MainWindow?.IsInitialized ?? false)
            {
                MessageBox.Show(exception.Message, "RESTO Operations error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void AfterServerStarted()
        {
        }

        public void Dispose()
        {
        }

        public void InitContext(PluginEnvironment pluginEnvironment)
        {
        }
    }
}
