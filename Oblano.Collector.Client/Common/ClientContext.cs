/*
 * Holds the client-wide shared state: observable collections of entities reported by the service,
 * lookup lists from the front system, and a static class that creates one instance each of the
 * remote context, service entities and controllers on first access. Bindings keep these instances,
 * so their contents are changed in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;
using Oblano.Collector.Client.Common;
using Oblano.Collector.Client.Common.Controllers;
using Oblano.Collector.Client.Common.Remote;
using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Contracts.Services;
using JetBrains.Annotations;

namespace Oblano.Collector.Client.Common
{
    /// <summary>
    /// Service-side collections observed by view models; MainWindowModel holds the same Devices
    /// instance.
    /// </summary>
    class ServiceEntities
    {
        /// <summary>
        /// Get-only, so the instance never changes; bound views only see Add, Remove and Clear.
        /// </summary>
        public ObservableCollection<ServiceSubscription> Subscriptions { get; } = new ObservableCollection<ServiceSubscription>();
        /// <summary>
        /// MainWindowModel.ServiceDevices holds this same instance, so devices added here appear
        /// there without copying.
        /// </summary>
        public ObservableCollection<ServiceDeviceHolder> Devices { get; } = new ObservableCollection<ServiceDeviceHolder>();
    }

    /// <summary>
    /// Lookup lists from the front system keyed by entity id with a display name.
    /// </summary>
    class FrontEntities
    {
        /// <summary>
        /// Pairs an entity id with its display name; ObservableCollection accepts duplicate
        /// entries.
        /// </summary>
        public ObservableCollection<KeyValuePair<Guid, string>> Devices { get; } = new ObservableCollection<KeyValuePair<Guid, string>>();
        public ObservableCollection<KeyValuePair<Guid, string>> Waiters { get; } = new ObservableCollection<KeyValuePair<Guid, string>>();
        public ObservableCollection<KeyValuePair<Guid, string>> Payments { get; } = new ObservableCollection<KeyValuePair<Guid, string>>();
        public ObservableCollection<KeyValuePair<Guid, string>> Discounts { get; } = new ObservableCollection<KeyValuePair<Guid, string>>();
        public ObservableCollection<FrontGroupEntity> Groups { get; } = new ObservableCollection<FrontGroupEntity>();
        public ObservableCollection<FrontSection> Sections { get; } = new ObservableCollection<FrontSection>();
    }
}

namespace Oblano.Collector.Client
{
    /// <summary>
    /// What the windows share: the channels to the collector, its entities and the controllers.
    /// </summary>
    internal static class ClientContext
    {
        /// <summary>
        /// Its constructor raises the quotas on the pipe binding shared by every channel factory.
        /// </summary>
        public static RemoteOperationsContext Remote { get; } = new RemoteOperationsContext();
        public static ServiceEntities ServiceEntities { get; } = new ServiceEntities();
        public static EntityConfigController ConfigController { get; } = new EntityConfigController();
        public static SubscriptionController Subscriptions { get; } = new SubscriptionController();
        public static EntityAssortmentController AssortmentController { get; } = new EntityAssortmentController();
        public static ExportController ExportController { get; } = new ExportController();
    }
}
