/*
 * Tests drive the plugin's remote services over net.tcp with transport security, and both first
 * assert that the base class's Started.Value is true. One test fetches waiters through a plain
 * channel, then places an order through a duplex channel and waits for the outcome on a callback
 * object. The other starts a second loader and checks only the log text appended after it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Oblano.Resto.Proxy;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Notifiers;
using Oblano.Shared.Contracts.Remote;
using Oblano.Shared.Contracts.Resto;
using Xunit;

namespace Oblano.Tests.RestoProxy
{
    public class PluginLoaderTests : FrontModelTest
    {
        private const string Target = "net.tcp://localhost:3363/oblano.resto.remote";
        /// <summary>
        /// The address joins MonoWcf.Address for the contract type with "/" and the contract's
        /// short name, such as "/IFrontCommonService".
        /// </summary>
        private static EndpointAddress Address<T>() => new EndpointAddress(MonoWcf.Address(Target, typeof(T)) + "/" + typeof(T).Name);

        [Fact]
        public void Started_plugin_answers_over_net_tcp_and_reports_orders_through_the_callback()
        {
            Assert.True(Started.Value);
            OpenSession();

            var common = new ChannelFactory<IFrontCommonService>(new NetTcpBinding(SecurityMode.Transport), Address<IFrontCommonService>());
            MonoWcf.Apply(common.Endpoint);
            // Result blocks until the waiter list arrives, so the later assertion reads a finished
            // value.
            var waiters = common.CreateChannel().GetWaiters().Result;

            var notifier = new Notifier();
            var orders = new DuplexChannelFactory<IFrontOrderProcessingService>(new InstanceContext(notifier),
                new NetTcpBinding(SecurityMode.Transport), Address<IFrontOrderProcessingService>());
            MonoWcf.Apply(orders.Endpoint);
            var order = Order(250, new FrontOrderPosition { Product = Borscht, Quantity = 1 });
            // The returned task is not awaited; the outcome is checked through the callback
            // instead.
            orders.CreateChannel().CreateAsync(order);
            // TryTake waits at most 30000 ms, so a missing callback fails the test rather than
            // hanging it.
            Assert.True(notifier.Results.TryTake(out var created, 30000));
            orders.Abort();

            Assert.Equal(new[] { "Anna Manager", "Boris Waiter" }, waiters.Select(x => x.Value));
            Assert.True(created.IsSuccessfully, string.Join(";", created.Messages));
            Assert.Equal(order.EvotorId, created.Id);
        }

        [Fact]
        public void A_start_whose_port_is_taken_logs_why_its_services_did_not_start()
        {
            Assert.True(Started.Value);
            var log = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Oblano", "Exchange", "logs", "exchange.resto.log"));
            // The length before the restart, or 0 when no log exists yet, is the offset the reader
            // seeks to, so older entries cannot satisfy the assertion.
            var before = log.Exists ? log.Length : 0;

            new PluginLoader().AfterModelsCreated(null);

            using (var reader = new StreamReader(log.FullName))
            {
                reader.BaseStream.Seek(before, SeekOrigin.Begin);
                Assert.Contains("Services are not started", reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Multiple concurrency lets callbacks be dispatched in parallel; BlockingCollection
        /// handles concurrent Add calls.
        /// </summary>
        [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private class Notifier : IFrontOrderNotifier
        {
            public BlockingCollection<FrontOrderProcessTaskResult> Results { get; } = new BlockingCollection<FrontOrderProcessTaskResult>();

            /// <summary>
            /// All three callbacks feed one collection, so the test takes whichever result arrives
            /// first.
            /// </summary>
            public Task OnOrderCreateExecute(FrontOrderProcessTaskResult result) { Results.Add(result); return Task.CompletedTask; }
            public Task OnOrderPayExecute(FrontOrderProcessTaskResult result) { Results.Add(result); return Task.CompletedTask; }
            public Task OnOrderPayBackExecute(FrontOrderProcessTaskResult result) { Results.Add(result); return Task.CompletedTask; }
        }
    }
}
