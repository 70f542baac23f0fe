/*
 * Reads and writes three kinds of settings, each call through a fresh RepositoryProvider: the
 * config options attached to an entity id, one settings record per device id, and the session
 * config row. Each setter loads the existing record or adds a new one, copies the incoming fields
 * over it and commits, so every setter is an upsert. All methods finish their work before
 * returning and hand back tasks that are already completed. ScheduleService reads the session
 * config on each tick, so a change written here takes effect on its next tick.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data;
using Oblano.Documents.Collector.Data;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Data.Common.Configs;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// Keeps the device settings, the front entities' config options and the session config.
    /// </summary>
    internal class ConfigurationService : IService
    {
        public Task<FrontEntityConfig> GetEntityConfig(Guid entityId)
        {
            using (var provider = new RepositoryProvider())
            {
                // The projection is turned into a list while the provider is still open, before
                // the using block disposes it.
                var options = provider.GetRepository<EntityConfigOption>().Find(x => x.Ref == entityId);
                return Task.FromResult(new FrontEntityConfig
                {
                    Member = entityId,
                    Configuration = options.Select(x => new FrontEntityConfigOption { Id = x.Id, Ref = x.Ref, Option = x.Option, Source = x.Source, Value = x.Value }).ToList()
                });
            }
        }

        /// <summary>
        /// An option without id is added under a new one; the option's id is returned.
        /// </summary>
        public Guid SetEntityConfig(FrontEntityConfigOption option)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<EntityConfigOption>();
                // Guid.Empty means a new option, so the lookup is skipped and a fresh id is drawn;
                // a non-empty id that is not found is added under that same id. Example: Id =
                // Guid.Empty adds a row with a new Guid and returns that Guid, while an unknown Id
                // X adds row X and returns X.
                var entity = option.Id == Guid.Empty ? null : repository.Get(option.Id);
                if (entity == null)
                    repository.Add(entity = new EntityConfigOption { Id = option.Id == Guid.Empty ? Guid.NewGuid() : option.Id });
                entity.Ref = option.Ref;
                entity.Option = option.Option;
                entity.Source = option.Source;
                entity.Value = option.Value;
                repository.Commit();
                return entity.Id;
            }
        }

        /// <summary>
        /// A device with no settings kept gets empty ones.
        /// </summary>
        public Task<IDeviceConfiguration> GetDeviceConfig(Guid deviceId)
        {
            using (var provider = new RepositoryProvider())
            {
                // The fallback entity is not added to the repository, so nothing is stored for
                // this id until SetDeviceConfig runs.
                return Task.FromResult<IDeviceConfiguration>(provider.GetRepository<DeviceConfigurationEntity>().Get(deviceId)
                                                             ?? new DeviceConfigurationEntity { Id = deviceId });
            }
        }

        public Task<IDeviceConfiguration> SetDeviceConfig(Guid deviceId, IDeviceConfiguration config)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<DeviceConfigurationEntity>();
                var entity = repository.Get(deviceId);
                if (entity == null)
                    repository.Add(entity = new DeviceConfigurationEntity { Id = deviceId });
                // Every field is overwritten, even with null or default values, so callers must
                // send the full configuration and not only the changed fields; config itself must
                // not be null.
                entity.Device = config.Device;
                entity.Member = config.Member;
                entity.CashPaymentType = config.CashPaymentType;
                entity.CashLessPaymentType = config.CashLessPaymentType;
                entity.DiscountType = config.DiscountType;
                entity.RemovalType = config.RemovalType;
                entity.RemovalPaymentType = config.RemovalPaymentType;
                entity.GuestName = config.GuestName;
                entity.DefaultCloseTable = config.DefaultCloseTable;
                entity.SelectedSection = config.SelectedSection;
                repository.Commit();
                // The value returned is the stored entity after the commit, not the config that
                // was passed in.
                return Task.FromResult<IDeviceConfiguration>(entity);
            }
        }

        /// <summary>
        /// The session config is one row; before it is set, nothing opens or closes by itself.
        /// </summary>
        public Task<SessionConfigurationOptions> GetSessionConfig()
        {
            using (var provider = new RepositoryProvider())
            {
                // Only the first row is read; if there are several, the rest are ignored.
                var config = provider.GetRepository<SessionConfig>().Find().FirstOrDefault() ?? new SessionConfig();
                return Task.FromResult(new SessionConfigurationOptions
                {
                    AutoOpen = config.AutoOpen,
                    AutoClose = config.AutoClose,
                    OpenHour = config.OpenHour,
                    OpenMinutes = config.OpenMinutes,
                    CloseHour = config.CloseHour,
                    CloseMinutes = config.CloseMinutes,
                    Member = config.Member
                });
            }
        }

        public Task SetSessionConfig(SessionConfigurationOptions options)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<SessionConfig>();
                // The first row is reused, so repeated calls update one row instead of adding
                // more.
                var config = repository.Find().FirstOrDefault();
                if (config == null)
                    repository.Add(config = new SessionConfig { Id = Guid.NewGuid() });
                config.AutoOpen = options.AutoOpen;
                config.AutoClose = options.AutoClose;
                config.OpenHour = options.OpenHour;
                config.OpenMinutes = options.OpenMinutes;
                config.CloseHour = options.CloseHour;
                config.CloseMinutes = options.CloseMinutes;
                config.Member = options.Member;
                repository.Commit();
                return Task.CompletedTask;
            }
        }
    }
}
