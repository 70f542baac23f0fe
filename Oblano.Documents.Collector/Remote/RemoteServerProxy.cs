/*
 * Exposes the collector's functions to remote clients as a WCF service implementing six service
 * contracts. Almost every operation forwards to a service resolved from ServiceContext.Services or
 * to the remote front APIs under ServiceContext.Remote. Only the device and subscription listings
 * read the local database directly, each through its own short-lived data context. Because an
 * instance is created per call, the two service fields are resolved again for every request, and
 * any state kept on the instance lasts only for that request.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Documents.Collector.Common.Data.Mappings;
using Oblano.Documents.Collector.Services;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Contracts.Resto;
using Oblano.Shared.Contracts.Services;
using Oblano.Shared.Data;
using Oblano.Shared.Data.Common.Configs;

namespace Oblano.Documents.Collector.Remote
{
    /// <summary>
    /// PerCall gives each incoming request a new instance, and IncludeExceptionDetailInFaults sends
    /// server exception details to the client inside the fault. The known types let the serializer
    /// accept those data classes where a contract declares a more general type.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    [ServiceKnownType(typeof(Data.Entity))]
    [ServiceKnownType(typeof(Data.DeviceConfigurationEntity))]
    internal class RemoteServerProxy : IConfigService, IEntityService, IExportService, IAssortmentService, IFrontCommonService, ISessionService
    {
        /// <summary>
        /// Resolved once per instance, which with PerCall means once per request.
        /// </summary>
        private readonly ExportService exportService = ServiceContext.Services.Get<ExportService>();
        private readonly DocumentsExchangeService documentsExchangeService = ServiceContext.Services.Get<DocumentsExchangeService>();

        /// <summary>
        /// Export and import run synchronously on a new FileService with the given path, so the
        /// caller waits until the whole batch is done.
        /// </summary>
        public void ExportBatch(string path)
        {
            new FileService().Export(path);
        }

        public void ImportBatch(string path)
        {
            new FileService().Import(path);
        }

        /// <summary>
        /// Asks the documents exchange service to update documents within the given date range and
        /// returns its result unchanged.
        /// </summary>
        public async Task<ExchangeTaskResult> ImportDocuments(DateTime from, DateTime to)
        {
            return await documentsExchangeService.Update(from, to);
        }

        #region IConfigService

        public async Task<FrontEntityConfig> GetConfig(Guid entityId)
        {
            return await ServiceContext.Services.Get<ConfigurationService>().GetEntityConfig(entityId);
        }

        /// <summary>
        /// SetEntityConfig is called synchronously inside a task started on the thread pool, so the
        /// request awaits it instead of running it inline. ConfigureAwait(false) keeps the rest of
        /// the method from resuming on the captured context.
        /// </summary>
        public async Task<Guid> SetConfig(FrontEntityConfigOption option)
        {
            return await Task.Factory.StartNew(() =>
            {
                return ServiceContext.Services.Get<ConfigurationService>().SetEntityConfig(option);
            }).ConfigureAwait(false);
        }

        public async Task AddSubscription(Guid token)
        {
            await ServiceContext.Services.Get<StructureService>().AddSubscription(token);
        }

        public async Task UpdateSubscription(Guid id)
        {
            // Task.Run starts Update on the thread pool. When the lambda returns a task, Task.Run
            // unwraps it, so awaiting here waits for the update itself. RefreshSubscription awaits
            // the same Update directly.
            await Task.Run(() => ServiceContext.Services.Get<StructureService>().Update(id));
        }

        public async Task SetDeviceExportable(Guid id, bool exportable = true)
        {
            await ServiceContext.Services.Get<StructureService>().SetDeviceExportable(id, exportable);
        }

        public async Task SetSubscriptionExportable(Guid id, bool exportable = true)
        {
            await ServiceContext.Services.Get<StructureService>().SetSubscriptionExportable(id, exportable);
        }

        public async Task<SessionConfigurationOptions> GetSessionConfig()
        {
            return await ServiceContext.Services.Get<ConfigurationService>().GetSessionConfig();
        }

        public async Task SetSessionConfig(SessionConfigurationOptions options)
        {
            await ServiceContext.Services.Get<ConfigurationService>().SetSessionConfig(options);
        }

        public async Task<IDeviceConfiguration> SetDeviceConfig(Guid deviceId, ServiceDeviceConfig serviceDeviceConfig)
        {
            // The continuation copies ten properties of the returned configuration into a new
            // ServiceDeviceConfig, so callers always get that concrete type. If the configuration
            // task faults, reading x.Result throws an AggregateException inside the continuation,
            // and awaiting surfaces that AggregateException rather than the inner error.
            return await ServiceContext.Services.Get<ConfigurationService>().SetDeviceConfig(deviceId, serviceDeviceConfig)
                                       .ContinueWith(x => new ServiceDeviceConfig
                                       {
                                           CashLessPaymentType = x.Result.CashLessPaymentType,
                                           CashPaymentType = x.Result.CashPaymentType,
                                           Device = x.Result.Device,
                                           DiscountType = x.Result.DiscountType,
                                           GuestName = x.Result.GuestName,
                                           Member = x.Result.Member,
                                           DefaultCloseTable = x.Result.DefaultCloseTable,
                                           SelectedSection = x.Result.SelectedSection,
                                           RemovalType = x.Result.RemovalType,
                                           RemovalPaymentType = x.Result.RemovalPaymentType,
                                       });
        }

        public async Task<IDeviceConfiguration> GetDeviceConfig(Guid deviceId)
        {
            // Same copy as in SetDeviceConfig, applied to the stored configuration for the device.
            return await ServiceContext.Services.Get<ConfigurationService>().GetDeviceConfig(deviceId)
                                       .ContinueWith(x => new ServiceDeviceConfig
                                       {
                                           CashLessPaymentType = x.Result.CashLessPaymentType,
                                           CashPaymentType = x.Result.CashPaymentType,
                                           Device = x.Result.Device,
                                           DiscountType = x.Result.DiscountType,
                                           GuestName = x.Result.GuestName,
                                           Member = x.Result.Member,
                                           DefaultCloseTable = x.Result.DefaultCloseTable,
                                           SelectedSection = x.Result.SelectedSection,
                                           RemovalType = x.Result.RemovalType,
                                           RemovalPaymentType = x.Result.RemovalPaymentType,
                                       });
        }

        /// <summary>
        /// Overload for partial updates: the nullable token, enabled flag and name are passed on as
        /// given, nulls included, and StructureService decides how nulls are treated.
        /// </summary>
        public async Task UpdateSubscription(Guid id, Guid? token = null, bool? enabled = null, string name = null)
        {
            await ServiceContext.Services.Get<StructureService>().UpdateSubscription(id, token, enabled, name);
        }

        #endregion

        #region IEntityService

        public async Task<IEnumerable<ServiceDevice>> GetDevices()
        {
            // The projection is part of the query, so only Id, Name and Exportable are read.
            // ToListAsync materializes the list before the context is disposed. Active reports the
            // device's Exportable flag.
            using (var db = new ApplicationDataFactory().Create())
                return await db.Devices.Select(x => new ServiceDevice
                {
                    Id = x.Id,
                    Name = x.Name,
                    Active = x.Exportable
                }).ToListAsync();
        }

        #endregion

        #region IExportService

        /// <summary>
        /// Returns the remote call's task without awaiting it, so the result and any fault come
        /// straight from ServiceContext.Remote.Common.
        /// </summary>
        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetPayments()
        {
            return ServiceContext.Remote.Common.GetPayments();
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetPaybackPayments()
        {
            return ServiceContext.Remote.Common.GetPaybackPayments();
        }

        public async Task<IEnumerable<KeyValuePair<Guid, string>>> GetDiscounts()
        {
            return await ServiceContext.Remote.Common.GetDiscounts();
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetRemovalTypes()
        {
            return ServiceContext.Remote.Common.GetRemovalTypes();
        }

        public async Task<IEnumerable<ServiceSubscription>> GetSubscriptions()
        {
            // The final Select is deferred: ToServiceSubscription runs only when the caller
            // enumerates the result, after this context has been disposed. The stores and their
            // devices it reads must therefore already be loaded by the Include calls.
            using (var db = new ApplicationDataFactory().Create())
                return await db.Subscriptions.Include(x => x.Devices).Include(x => x.Stores.Select(s => s.Devices)).ToListAsync().ContinueWith(x =>
                       x.Result.Select(ToServiceSubscription));
        }

        /// <summary>
        /// Null Stores or store Devices stay null in the output rather than becoming empty
        /// sequences, and both nested Selects are deferred as well. Active comes from Enabled for a
        /// subscription and from Exportable for a device.
        /// </summary>
        private ServiceSubscription ToServiceSubscription(Data.Subscription subs)
        {
            return new ServiceSubscription
            {
                Name = subs.Name,
                Id = subs.Id,
                Active = subs.Enabled,
                Removed = subs.Removed,
                Token = subs.Token,
                Stores = subs.Stores?.Select(s => new ServiceStore
                {
                    Name = s.Name,
                    Address = s.Address,
                    Removed = s.Removed,
                    Id = s.Id,
                    Devices = s.Devices?.Select(d => new ServiceDevice
                    {
                        Id = d.Id,
                        Name = d.Name,
                        Removed = d.Removed,
                        Active = d.Exportable,
                    })
                })
            };
        }

        public async Task<IEnumerable<ExchangeTaskResult>> Export(ExportCatalogTask task)
        {
            return await exportService.Export(task);
        }

        /// <summary>
        /// Only the task's Stores and Items are passed to Delete.
        /// </summary>
        public async Task<IEnumerable<ExchangeTaskResult>> Remove(ExportCatalogTask task)
        {
            return await exportService.Delete(task.Stores, task.Items);
        }

        /// <summary>
        /// Exportable flags are set synchronously through this request's export service.
        /// </summary>
        public void SetGroupExportable(Guid groupId, bool exportable)
        {
            exportService.SetGroupExportable(groupId, exportable);
        }

        public void SetProductExportable(Guid productId, bool exportable)
        {
            exportService.SetProductExportable(productId, exportable);
        }

        #endregion

        #region IAssortmentService

        public async Task<IEnumerable<FrontGroupEntity>> GetCatalogStructure()
        {
            return await ServiceContext.Services.Get<AssortmentService>().GetCatalogStructure();
        }

        public async Task<IEnumerable<FrontProductEntity>> GetCategoryContent(Guid category)
        {
            return await ServiceContext.Services.Get<AssortmentService>().GetCategoryContent(category);
        }

        public async Task<FrontProductEntity> GetFrontProduct(Guid id)
        {
            return await ServiceContext.Services.Get<AssortmentService>().GetFrontProductItem(id);
        }

        #endregion

        public async Task<IEnumerable<KeyValuePair<Guid, string>>> GetRestoDevices()
        {
            return await ServiceContext.Remote.Common.GetRestoDevices();
        }

        public async Task<IEnumerable<KeyValuePair<Guid, string>>> GetWaiters()
        {
            return await ServiceContext.Remote.Common.GetWaiters();
        }

        public async Task<IEnumerable<FrontSection>> GetSections()
        {
            return await ServiceContext.Remote.Common.GetSections();
        }

        #region Работа со сменами

        /// <summary>
        /// A null task selects the parameterless OpenCaffeSession overload; otherwise the task is
        /// passed on. TryToCloseCaffeSession makes the same choice for closing.
        /// </summary>
        public async Task<RestoSessionOperationTaskResult> TryToOpenCaffeSession(RestoSessionOperationTask task = null)
        {
            return task != null ?
                (await ServiceContext.Services.Get<CashSessionService>().OpenCaffeSession(task)) :
                (await ServiceContext.Services.Get<CashSessionService>().OpenCaffeSession());
        }

        public async Task<RestoSessionOperationTaskResult> TryToCloseCaffeSession(RestoSessionOperationTask task = null)
        {
            return task != null ?
                (await ServiceContext.Services.Get<CashSessionService>().CloseCaffeSession(task)) :
                (await ServiceContext.Services.Get<CashSessionService>().CloseCaffeSession());
        }

        /// <summary>
        /// A null deviceId is passed through to the remote session API as is.
        /// </summary>
        public async Task<FrontSessionInfoResult> GetCaffeSessionInfo(Guid? deviceId = null)
        {
            return await ServiceContext.Remote.Sessions.GetCaffeSessionInfo(deviceId);
        }

        public async Task RefreshSubscription(Guid subsId)
        {
            await ServiceContext.Services.Get<StructureService>().Update(subsId);
        }

        #endregion
    }
}
