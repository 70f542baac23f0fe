using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Documents.Collector.Remote;
using Oblano.Documents.Collector.Services;
using Oblano.Shared.Contracts.Remote;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Oblano.Documents.Collector
{
    /// <summary>
    /// The collector runs by itself: it opens its database and serves the client on the pipe until stopped.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var logging = new LoggingConfiguration();
            logging.LoggingRules.Add(new LoggingRule("*", LogLevel.Info, new ConsoleTarget("console") { Layout = "${longdate} ${logger} ${message} ${exception:format=tostring}" }));
            LogManager.Configuration = logging;

            ApplicationDataFactory.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));

            var host = CreateHost(Properties.Application.Default.ServiceBase);
            host.Open();
            LogManager.GetCurrentClassLogger().Info("Collector serves on {0}", Properties.Application.Default.ServiceBase);
            ServiceContext.Services.Get<ScheduleService>().Start();
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// One endpoint per contract of RemoteServerProxy, its address the contract's name.
        /// </summary>
        internal static ServiceHost CreateHost(string baseAddress)
        {
            var host = new ServiceHost(typeof(RemoteServerProxy), new Uri(baseAddress));
            foreach (var contract in typeof(RemoteServerProxy).GetInterfaces())
                MonoWcf.Apply(host.AddServiceEndpoint(contract, CreateBinding(), contract.Name));
            return host;
        }

        /// <summary>
        /// The pipe binding as the client builds it; Mono's pipes need streamed transfer on both sides.
        /// </summary>
        internal static NetNamedPipeBinding CreateBinding()
        {
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            if (MonoWcf.IsMono)
                binding.TransferMode = TransferMode.Streamed;
            return binding;
        }
    }
}
