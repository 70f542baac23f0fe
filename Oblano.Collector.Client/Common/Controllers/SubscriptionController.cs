/*
 * Loads subscriptions from the remote Entities service into a tree of subscription, store and
 * device holders. Each device holder also receives its configuration through
 * EntityConfigController. Holders are built with change callbacks, so edits made in the tree are
 * written back to the remote services as they happen. Update clears and rebuilds the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Data.Common.Configs;

namespace Oblano.Collector.Client.Common.Controllers
{
    internal class SubscriptionController : Controller
    {
        /// <summary>
        /// Posts a status message before loading; the plain overload loads without one.
        /// </summary>
        public override async void Init(IStateNotifier notifier) {
            notifier.UpdateStatus("Загрузка структуры организации");
            await Update();
        }

        public override async void Init() {
            await Update();
        }

        internal async Task Update() {
            Source.Clear();
            try {
                // Failures in the request or in building holders are reported through App.OnError,
                // and subscriptions added before the failure stay in Source.
                foreach (var item in await ClientContext.Remote.Entities.GetSubscriptions()) {
                    OnEntityReceived(item);
                }
            } catch (Exception ex) {
                App.OnError(ex, "Ошибка загрузки подписок");
            }
        }

        private void OnReceiveTaskCompleted(Task<IEnumerable<ServiceSubscription>> task) {
            if (!task.IsFaulted) {
                task.Result.ToList().ForEach(OnEntityReceived);
            } else if(task.Exception != null) {
                App.OnError(task.Exception, "Ошибка загрузки подписок");
            }
        }

        private void OnEntityReceived(ServiceSubscription subscription) {
            // Subscriptions are keyed by Id, so a repeat of an id already in Source is ignored and
            // the first copy wins.
            if (!Source.Any(x=>x.Entity.Id == subscription.Id)) {
                Source.Add(CreateHolder(subscription));
            }
        }

        /// <summary>
        /// A subscription without stores gets an empty store collection.
        /// </summary>
        private ServiceSubscriptionHolder CreateHolder(
            ServiceSubscription subscription) {
            return new ServiceSubscriptionHolder(subscription,
                 OnSubscriptionEntityChanged) {
                Items =
                new ObservableCollection<ServiceStoreHolder>(subscription.Stores?.Select(
                    x => CreateHolder(x, subscription)) ?? Enumerable.Empty<ServiceStoreHolder>()),
            };
        }

        private ServiceDeviceHolder CreateHolder(ServiceDevice device) {
            var result = new ServiceDeviceHolder(device, OnDevicePropertyChanged);

            // CreateConfigHolder is async void, so the device's Config appears only after this
            // holder has been returned.
            ClientContext.ConfigController.CreateConfigHolder(result);

            return result;
        }

        private FrontEntityConfigHolder CreateHolder(
            IDeviceConfiguration config) {
            return new FrontEntityConfigHolder(config, OnEntityConfigChanged);
        }

        private ServiceStoreHolder CreateHolder(
            ServiceStore store, ServiceSubscription subscription) {
            // Unlike subscriptions, a store without devices keeps Items null rather than getting
            // an empty collection.
            var holder = new ServiceStoreHolder(store) {
                Items = store.Devices == null ? null :
                    new ObservableCollection<ServiceDeviceHolder>(store.Devices?.Select(CreateHolder))
            };

            holder.Subscription = subscription;

            return holder;
        }

        private async void OnDevicePropertyChanged(
            object sender, PropertyChangedEventArgs e) {
            if (sender is ServiceDeviceHolder holder) {
                // ConfigController sends holder.Entity.Active as the flag, not a holder property.
                if(e.PropertyName == "Exportable") {
                    await ClientContext.ConfigController.SetDeviceExportable(holder);
                }
            }
        }

        private async void OnEntityConfigChanged(
            object sender, PropertyChangedEventArgs e) {
            if(sender is FrontEntityConfigOptionHolder holder) {
                if(e.PropertyName == "Value") {
                    holder.Id = await ClientContext.ConfigController.OnEntityConfigChanged(holder);
                }
            }
        }

        /// <summary>
        /// Every property change of a subscription holder sends its token, Exportable flag and name
        /// together, whichever one changed.
        /// </summary>
        private async void OnSubscriptionEntityChanged(
            object sender, PropertyChangedEventArgs e) {
            if (sender is ServiceSubscriptionHolder holder) {
               await ClientContext.ConfigController.UpdateSubscription(
                   holder.Entity.Id, holder.Token, holder.Exportable, holder.Name);
            } 
            
            // Config option holders passed to this handler get the server-assigned id written into
            // their entity.
            if (sender is FrontEntityConfigOptionHolder frontEntity) {
                frontEntity.Entity.Id = await ClientContext.Remote.Config.SetConfig(frontEntity.Entity);
            }
        }

        internal ObservableCollection<ServiceSubscriptionHolder> Source { get; } =
            new ObservableCollection<ServiceSubscriptionHolder>();
    }
}
