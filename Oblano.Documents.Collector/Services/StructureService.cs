/*
 * Keeps the local copy of each subscription's stores and devices in step with the cloud. Pull asks
 * the cloud, with the subscription's token, for all stores and devices, marks local ones missing
 * from the answer as Removed, updates names and adds new ones. AddSubscription pulls before
 * saving, so a failed cloud call leaves nothing stored. The other setters load one entity by id,
 * change it and commit.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data;
using Oblano.Documents.Collector.Data;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// The subscriptions with the stores and devices that the cloud gives for their tokens.
    /// </summary>
    internal class StructureService : IService
    {
        public async Task AddSubscription(Guid token)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<Subscription>();
                // The name starts as the token's text until UpdateSubscription sets one.
                var subscription = new Subscription { Id = Guid.NewGuid(), Token = token, Name = token.ToString(), Enabled = true };
                await Pull(subscription);
                repository.Add(subscription);
                repository.Commit();
            }
        }

        /// <summary>
        /// Pulls the stores and devices again: new ones are added, vanished ones marked Removed.
        /// </summary>
        public async Task Update(Guid id)
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<Subscription>();
                // First throws when the id is unknown.
                var subscription = repository.Find().Include(x => x.Stores).Include(x => x.Devices).First(x => x.Id == id);
                await Pull(subscription);
                repository.Commit();
            }
        }

        public Task UpdateSubscription(Guid id, Guid? token, bool? enabled, string name)
        {
            return Change<Subscription>(id, x =>
            {
                // A null argument leaves that field as it is.
                x.Token = token ?? x.Token;
                x.Enabled = enabled ?? x.Enabled;
                x.Name = name ?? x.Name;
            });
        }

        public Task SetSubscriptionExportable(Guid id, bool exportable)
        {
            // A subscription's export setting is its Enabled flag, the same flag that
            // DocumentsExchangeService.Update filters on.
            return Change<Subscription>(id, x => x.Enabled = exportable);
        }

        public Task SetDeviceExportable(Guid id, bool exportable)
        {
            return Change<Device>(id, x => x.Exportable = exportable);
        }

        private static Task Change<T>(Guid id, Action<T> change) where T : Entity
        {
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<T>();
                // An unknown id reaches the change action as null, where setting a property
                // throws.
                change(repository.Get(id));
                repository.Commit();
            }
            return Task.CompletedTask;
        }

        private static async Task Pull(Subscription subscription)
        {
            var api = ServiceContext.Services.Get<ForeignApiService>().CreateEvotorProxy(subscription.Token);
            var stores = await api.GetStores();
            var devices = await api.GetDevices();

            // Removed is worked out again on every pull, so an item that comes back in the cloud's
            // answer is unmarked.
            foreach (var store in subscription.Stores)
                store.Removed = stores.All(x => x.Id != store.Id);
            foreach (var device in subscription.Devices)
                device.Removed = devices.All(x => x.Id != device.Id);

            foreach (var cloud in stores)
            {
                var store = subscription.Stores.FirstOrDefault(x => x.Id == cloud.Id);
                if (store == null)
                    subscription.Stores.Add(store = new Store { Id = cloud.Id, SubscriptionId = subscription.Id });
                store.Name = cloud.Name;
                store.Address = cloud.Address;
            }
            // Devices of stores the cloud did not return are skipped. A new device is attached
            // both to the subscription and to its store, which the loop above has made sure
            // exists.
            foreach (var cloud in devices.Where(x => stores.Any(s => s.Id == x.StoreId)))
            {
                var device = subscription.Devices.FirstOrDefault(x => x.Id == cloud.Id);
                if (device == null)
                {
                    device = new Device { Id = cloud.Id, SubscriptionId = subscription.Id, StoreId = cloud.StoreId };
                    subscription.Devices.Add(device);
                    subscription.Stores.First(x => x.Id == cloud.StoreId).Devices.Add(device);
                }
                device.Name = cloud.Name;
            }
        }
    }
}
