/*
 * Loads the lookup lists used by device configuration from the remote FrontCommon service as soon
 * as it is constructed, without blocking the constructor: cash devices, waiters, payments,
 * discounts, sections, removal types and payback payments. It also relays device, subscription and
 * config-option edits to the remote Config service. SubscriptionController reaches it through
 * ClientContext.ConfigController. The device config holders it creates send the whole
 * configuration back on every property change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Data.Common.Configs;

namespace Oblano.Collector.Client.Common.Controllers
{
    internal class EntityConfigController
    {
        /// <summary>
        /// Init is async void, so the constructor returns before any list is filled, and consumers
        /// see the collections grow afterwards.
        /// </summary>
        public EntityConfigController() {
            Init();
        }

        private async void Init() {
            try {
                // Task.Run moves the load onto a thread-pool thread, so the collections are filled
                // off the UI thread. Errors that escape BeginLoadDevices, including those rethrown
                // inside the continuations, are reported here.
                await Task.Run(BeginLoadDevices);
            } catch (Exception ex) {
                App.OnError(ex, "Ошибка загрузки справочников");
            }
        }

        /// <summary>
        /// The flag sent is holder.Entity.Active, so the entity must already carry the new state.
        /// </summary>
        internal async Task SetDeviceExportable(ServiceDeviceHolder holder) {
            await ClientContext.Remote.Config.SetDeviceExportable(holder.Entity.Id,
                holder.Entity.Active);
        }

        [Obsolete("Use UpdateSubscription method")]
        internal async Task SetSubscriptionExportable(ServiceSubscriptionHolder holder) {
            await ClientContext.Remote.Config.SetSubscriptionExportable(holder.Entity.Id,
                holder.Entity.Active);
        }

        /// <summary>
        /// Null arguments are passed to the remote call unchanged.
        /// </summary>
        internal async Task UpdateSubscription(Guid id, Guid? token=null, bool? enabled=null,
            string name=null) {

            await ClientContext.Remote.Config.UpdateSubscription(id, token, enabled, name);
        }

        /// <summary>
        /// Because this is async void, it returns before the config arrives, and holder.Config is
        /// assigned later. DeviceId is set on the new holder so that OnDeviceConfigChanged can
        /// address the right device.
        /// </summary>
        internal async void CreateConfigHolder(ServiceDeviceHolder holder) {
            var config = await ClientContext.Remote.Config.GetDeviceConfig(holder.Entity.Id);
            holder.Config = CreateHolder(config);
            holder.Config.DeviceId = holder.Entity.Id;
        }

        /// <summary>
        /// Copies the received configuration into a new ServiceDeviceConfig, or uses an empty one
        /// when none is returned. Either way the holder wraps the concrete type that
        /// OnDeviceConfigChanged casts back to.
        /// </summary>
        private FrontEntityConfigHolder CreateHolder(IDeviceConfiguration config) {
            return new FrontEntityConfigHolder(config == null ? 
                new ServiceDeviceConfig() :
                new ServiceDeviceConfig() {
                    CashLessPaymentType = config.CashLessPaymentType,
                    CashPaymentType = config.CashPaymentType,
                    Device = config.Device,
                    DiscountType = config.DiscountType,
                    GuestName = config.GuestName,
                    Member = config.Member,
                    DefaultCloseTable = config.DefaultCloseTable,
                    SelectedSection= config.SelectedSection,
                    RemovalType = config.RemovalType,
                    RemovalPaymentType = config.RemovalPaymentType,
                }, 
                OnDeviceConfigChanged);
        }

        /// <summary>
        /// Any property change sends the full configuration and replaces holder.Entity with what
        /// the server returns.
        /// </summary>
        private async void OnDeviceConfigChanged(
            object sender, PropertyChangedEventArgs e) {
            if (sender is FrontEntityConfigHolder holder) {
                holder.Entity = await
                    ClientContext.Remote.Config.SetDeviceConfig(
                        holder.DeviceId, holder.Entity as ServiceDeviceConfig);
            }
        }

        /// <summary>
        /// Loads run one after another, each awaited before the next starts. A faulted device,
        /// waiter, removal-type or payback load throws and skips everything after it. Failures of
        /// payments, discounts and sections are skipped quietly, and loading continues.
        /// </summary>
        private async Task BeginLoadDevices() {
            await ClientContext.Remote.FrontCommon.GetRestoDevices()
                .ContinueWith(OnCashDevicesLoadComplete).Unwrap();
            await ClientContext.Remote.FrontCommon.GetWaiters()
                .ContinueWith(OnWaitersLoadComplete).Unwrap();
            await ClientContext.Remote.FrontCommon.GetPayments()
                .ContinueWith(OnPaymentsLoadComplete).Unwrap();
            await ClientContext.Remote.FrontCommon.GetDiscounts()
                .ContinueWith(OnDiscountsLoadComplete).Unwrap();
            // This continuation is synchronous, so no Unwrap is needed.
            await ClientContext.Remote.FrontCommon.GetSections()
                .ContinueWith(OnSectionsLoadComplete);
            var removalTypes = await ClientContext.Remote.FrontCommon.GetRemovalTypes();
            var paybackPayments = await ClientContext.Remote.FrontCommon.GetPaybackPayments();

            // Removal types are stored in ReturnTypes.
            foreach (var item in removalTypes) {
                ReturnTypes.Add(item);
            }

            foreach (var item in paybackPayments) {
                PaybackPayments.Add(item);
            }
        }

        private void OnSectionsLoadComplete(Task<IEnumerable<FrontSection>> obj) {
            if (!obj.IsFaulted) {
                // A null result is tolerated and adds nothing.
                obj.Result?.ToList().ForEach(Sections.Add);
            }
        }

        private async Task OnDiscountsLoadComplete(
            Task<IEnumerable<KeyValuePair<Guid,string>>> obj) {
            if (obj.Exception == null) {
                foreach (var item in obj.Result) {
                    await OnSimpleItemReceived(item, Discounts);
                }
            }
        }

        private async Task OnPaymentsLoadComplete(
            Task<IEnumerable<KeyValuePair<Guid, string>>> obj) {
            if (obj.Exception == null) {
                foreach (var item in obj.Result) {
                    await OnSimpleItemReceived(item, Payments);
                }
            }
        }

        /// <summary>
        /// IsCompleted is also true for faulted tasks, so reading Result here rethrows the load
        /// error to BeginLoadDevices.
        /// </summary>
        private async Task OnWaitersLoadComplete(
            Task<IEnumerable<KeyValuePair<Guid, string>>> obj) {
            if (obj.IsCompleted) {
                foreach (var item in obj.Result) {
                    await OnSimpleItemReceived(item, Waiters);
                }
            }
        }

        private async Task OnCashDevicesLoadComplete(
            Task<IEnumerable<KeyValuePair<Guid, string>>> obj) {
            // As with waiters, a faulted device load rethrows from Result and ends
            // BeginLoadDevices at its first step.
            if (obj.IsCompleted) {
                foreach (var item in obj.Result) {
                    await OnSimpleItemReceived(item, CashDevices);
                }
            }
        }

        /// <summary>
        /// Each add runs in its own Task.Run and is awaited before the next one, so items keep
        /// their order but are added from thread-pool threads.
        /// </summary>
        private async Task OnSimpleItemReceived<E>(E obj, ObservableCollection<E> collection) {
            await Task.Run(() => {
                collection.Add(obj);
            });
        }

        /// <summary>
        /// Returns the id the server assigns to the option; SubscriptionController stores it on the
        /// holder.
        /// </summary>
        internal async Task<Guid> OnEntityConfigChanged(FrontEntityConfigOptionHolder option) {
            return await ClientContext.Remote.Config.SetConfig(option.Entity);
        }

        internal ObservableCollection<KeyValuePair<Guid, string>> CashDevices { get; private set; }
            = new ObservableCollection<KeyValuePair<Guid, string>>();

        internal ObservableCollection<KeyValuePair<Guid, string>> Waiters { get; private set; }
            = new ObservableCollection<KeyValuePair<Guid, string>>();

        internal ObservableCollection<KeyValuePair<Guid, string>> Payments { get; private set; }
            = new ObservableCollection<KeyValuePair<Guid, string>>();

        internal ObservableCollection<KeyValuePair<Guid, string>> Discounts { get; private set; } =
            new ObservableCollection<KeyValuePair<Guid, string>>();

        internal ObservableCollection<FrontSection> Sections { get; private set; } =
            new ObservableCollection<FrontSection>();

        internal ObservableCollection<KeyValuePair<Guid, string>> ReturnTypes { get; private set; } =
            new ObservableCollection<KeyValuePair<Guid, string>>();

        internal ObservableCollection<KeyValuePair<Guid, string>> PaybackPayments { get; private set; } =
            new ObservableCollection<KeyValuePair<Guid, string>>();
    }
}
