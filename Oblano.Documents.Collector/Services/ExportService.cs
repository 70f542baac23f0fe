/*
 * Keeps per-item export flags for the front's catalog and sends products to cloud stores or
 * deletes them there. Export builds one product list by asking the front catalog for each id.
 * ForEachStore then looks up each target store, makes a cloud proxy with the token of the store's
 * subscription, and runs the push or delete. Each store gets its own ExchangeTaskResult, so a
 * failure in one store is reported there and the next store still runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data;
using Oblano.Documents.Collector.Data;
using Oblano.Documents.Collector.Web;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// The export ticks of the front's catalog, and the push of its products to the cloud stores.
    /// </summary>
    internal class ExportService : IService
    {
        public void SetGroupExportable(Guid groupId, bool exportable)
        {
            SetExportable(groupId, true, exportable);
        }

        public void SetProductExportable(Guid productId, bool exportable)
        {
            SetExportable(productId, false, exportable);
        }

        /// <summary>
        /// Pushes the task's products, or without any the catalog's exportable ones, to each store of the task.
        /// </summary>
        public async Task<IEnumerable<ExchangeTaskResult>> Export(ExportCatalogTask task)
        {
            var products = new List<EvotorProduct>();
            // A null or empty Items list means the whole catalog: the ids come from the products
            // whose Exportable flag is set.
            foreach (var id in task.Items?.Any() == true ? task.Items : await ExportableProducts())
            {
                var product = await ServiceContext.Remote.Catalog.GetFrontProduct(id);
                // An id for which the front returns no product is skipped without a message.
                if (product != null)
                    products.Add(new EvotorProduct
                    {
                        Id = product.Id, Name = product.Name, Price = product.Price, Quantity = product.Quantity, Measure = product.Measure,
                        AllowToSell = product.Allowed, Description = product.Description, Barcodes = product.Barcodes
                    });
            }
            return await ForEachStore(task.Stores, (api, store) => api.PushProducts(store, products));
        }

        public Task<IEnumerable<ExchangeTaskResult>> Delete(IEnumerable<Guid> stores, IEnumerable<Guid> items)
        {
            // A null items list deletes nothing but still calls the cloud once per store.
            return ForEachStore(stores, (api, store) => api.DeleteProducts(store, items ?? Enumerable.Empty<Guid>()));
        }

        private static async Task<IEnumerable<ExchangeTaskResult>> ForEachStore(IEnumerable<Guid> stores, Func<IEvotor, Guid, Task> action)
        {
            var results = new List<ExchangeTaskResult>();
            foreach (var id in stores ?? Enumerable.Empty<Guid>())
            {
                // IsCompleted stays false unless the action finished without throwing, and the
                // exception message is the only detail kept.
                var result = new ExchangeTaskResult { Store = id };
                try
                {
                    Store store;
                    using (var provider = new RepositoryProvider())
                        store = provider.GetRepository<Store>().Find().Include(x => x.Subscription).FirstOrDefault(x => x.Id == id);
                    // An unknown store id becomes an exception so that it lands in this store's
                    // messages like any other failure.
                    if (store == null)
                        throw new ArgumentException($"Store {id} not found");
                    await action(ServiceContext.Services.Get<ForeignApiService>().CreateEvotorProxy(store.Subscription.Token), id);
                    result.IsCompleted = true;
                }
                catch (Exception e)
                {
                    result.Messages.Add(e.Message);
                }
                results.Add(result);
            }
            return results;
        }

        private static async Task<IEnumerable<Guid>> ExportableProducts()
        {
            var groups = await ServiceContext.Services.Get<AssortmentService>().GetCatalogStructure();
            return Products(groups).Where(x => x.Exportable).Select(x => x.Id).ToList();
        }

        private static IEnumerable<FrontProductEntity> Products(IEnumerable<FrontGroupEntity> groups)
        {
            // Flattens the group tree depth-first, each group's own products before those of its
            // subgroups, with null Products or Groups counted as empty. Example: group A holding
            // p1 and subgroup B holding p2 yields p1, then p2.
            return groups.SelectMany(x => (x.Products ?? Enumerable.Empty<FrontProductEntity>()).Concat(Products(x.Groups ?? Enumerable.Empty<FrontGroupEntity>())));
        }

        private static void SetExportable(Guid id, bool group, bool exportable)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<CatalogItem>();
                var item = repository.Get(id);
                // A missing item is created with the given Group flag; for an existing item that
                // flag is left as stored.
                if (item == null)
                    repository.Add(item = new CatalogItem { Id = id, Group = group });
                item.Exportable = exportable;
                repository.Commit();
            }
        }
    }
}
