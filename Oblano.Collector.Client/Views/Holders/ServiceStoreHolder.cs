/*
 * Wraps a service store for the subscription tree, with device holders as its children. Its name
 * is read-only, and the owning subscription is assigned separately through Subscription.
 */
using Oblano.Shared.Contracts.Data.Service;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер магазина с его устройствами
    /// </summary>
    internal class ServiceStoreHolder : HierarchicalHolder<ServiceStore, ServiceDeviceHolder>
    {
        public ServiceStoreHolder(ServiceStore obj) : base(obj)
        {
        }

        internal ServiceSubscription Subscription { get; set; }

        public string Name => Entity.Name;
    }
}
