/*
 * Opens the collector's own WCF host on a named-pipe address and round trips a device config over
 * it. The client channel reaches the IConfigService endpoint, whose address is the base address
 * plus the interface name. The value is sent as the interface type, and reading it back shows the
 * GuestName survives the trip. Both the factory and the host are aborted in finally, so a failed
 * assertion does not leave the pipe address bound.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Oblano.Documents.Collector;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Remote;
using Oblano.Shared.Contracts.Services;
using Xunit;

namespace Oblano.Tests.Collector
{
    public class PipeTests : CollectorDatabaseTest
    {
        [Fact]
        public void A_client_over_the_pipe_sets_and_reads_back_device_settings_sent_as_their_interface()
        {
            const string address = "net.pipe://localhost/oblano.tests.remote";
            var host = Program.CreateHost(address);
            host.Open();
            var factory = new ChannelFactory<IConfigService>(Program.CreateBinding(), new EndpointAddress(address + "/" + nameof(IConfigService)));
            try
            {
                MonoWcf.Apply(factory.Endpoint);
                var config = factory.CreateChannel();
                var device = Guid.NewGuid();

                var set = config.SetDeviceConfig(device, new ServiceDeviceConfig { GuestName = "Pipe" });
                // Each call gets ten seconds, so a stuck channel fails the test instead of
                // blocking the run.
                Assert.True(set.Wait(10000));
                Thread.Sleep(200); // Mono's pipes may reset a call made right after another
                var read = config.GetDeviceConfig(device);
                Assert.True(read.Wait(10000));

                Assert.Equal("Pipe", read.Result.GuestName);
            }
            finally
            {
                factory.Abort();
                host.Abort();
            }
        }
    }
}
