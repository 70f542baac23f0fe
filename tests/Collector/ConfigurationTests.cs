/*
 * Exercises RemoteServerProxy's configuration calls against the collector database that
 * CollectorDatabaseTest sets up, and blocks on each returned task with Wait or Result. Each test
 * works on fresh Guids, so rows left by other tests or earlier runs cannot match its lookups. The
 * first test checks that device settings are stored per device and that an unknown device still
 * returns a settings object. The second checks that an entity option's returned id lets a later
 * call update it. The third checks that session settings read back as they were stored.
 */
using System;
using Oblano.Documents.Collector.Remote;
using Oblano.Shared.Contracts.Data.Common;
using Xunit;

namespace Oblano.Tests.Collector
{
    public class ConfigurationTests : CollectorDatabaseTest
    {
        [Fact]
        public void Device_settings_are_kept_per_device_and_a_device_without_them_gets_empty_ones()
        {
            var proxy = new RemoteServerProxy();
            var device = Guid.NewGuid();
            var waiter = Guid.NewGuid();

            // Both calls target the same device, so the second has to replace the first. The
            // assertions expect "Guest 2" and the SelectedSection that only the second call sets.
            proxy.SetDeviceConfig(device, new ServiceDeviceConfig { Member = waiter, GuestName = "Guest" }).Wait();
            proxy.SetDeviceConfig(device, new ServiceDeviceConfig { Member = waiter, GuestName = "Guest 2", SelectedSection = device }).Wait();
            var kept = proxy.GetDeviceConfig(device).Result;
            // A device that was never configured must still return an object rather than null,
            // because missing.Member is read below without a null check.
            var missing = proxy.GetDeviceConfig(Guid.NewGuid()).Result;

            Assert.IsType<ServiceDeviceConfig>(kept);
            Assert.Equal((waiter, "Guest 2", device), (kept.Member.Value, kept.GuestName, kept.SelectedSection.Value));
            Assert.Null(missing.Member);
            Assert.Null(missing.GuestName);
        }

        [Fact]
        public void Entity_config_option_gets_an_id_that_reads_back_and_updates_it()
        {
            var proxy = new RemoteServerProxy();
            var entity = Guid.NewGuid();

            var id = proxy.SetConfig(new FrontEntityConfigOption { Ref = entity, Option = 2, Value = "a" }).Result;
            // Passing back the id from the first call makes this an update of that option.
            // Assert.Single below shows that no second row was added for the entity.
            var again = proxy.SetConfig(new FrontEntityConfigOption { Id = id, Ref = entity, Option = 2, Value = "b" }).Result;
            var config = proxy.GetConfig(entity).Result;

            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal(id, again);
            var option = Assert.Single(config.Configuration);
            Assert.Equal((id, 2, "b"), (option.Id, option.Option, option.Value));
            // An entity with no options must return an empty Configuration rather than null, or
            // Assert.Empty would fail.
            Assert.Empty(proxy.GetConfig(Guid.NewGuid()).Result.Configuration);
        }

        [Fact]
        public void Session_config_is_kept()
        {
            var proxy = new RemoteServerProxy();
            var member = Guid.NewGuid();

            // AutoClose is never set here, so it is expected to read back as false, its default.
            // The short casts in the expected tuple must match the property types, or the two
            // tuples would differ in type and Assert.Equal would not compare them as equal.
            proxy.SetSessionConfig(new SessionConfigurationOptions { AutoOpen = true, OpenHour = 9, OpenMinutes = 30, CloseHour = 23, Member = member }).Wait();
            var config = proxy.GetSessionConfig().Result;

            Assert.Equal((true, false, (short)9, (short)30, (short)23, member),
                (config.AutoOpen, config.AutoClose, config.OpenHour, config.OpenMinutes, config.CloseHour, config.Member));
        }
    }
}
