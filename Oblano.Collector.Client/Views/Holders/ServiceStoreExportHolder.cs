/*
 * Wraps a ServiceStore for the export list and shows its name; it uses the constructor without a
 * change subscriber.
 */
using Oblano.Shared.Contracts.Data.Service;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Магазин в списке выгрузки товаров
    /// </summary>
    internal class ServiceStoreExportHolder : Holder<ServiceStore>
    {
        public ServiceStoreExportHolder(ServiceStore obj) : base(obj)
        {
        }

        public string Name => Entity.Name;
    }
}
