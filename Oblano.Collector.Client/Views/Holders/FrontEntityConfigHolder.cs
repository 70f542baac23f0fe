/*
 * Adapts a device configuration (IDeviceConfiguration) for binding in the client's settings view.
 * Option lists such as cash devices, waiters, payment and discount types and sections are copied
 * from ClientContext.ConfigController once, when each holder is built, while Removals is fetched
 * on every read. The Selected*, Removal* and guest-name properties read straight from the wrapped
 * entity. They write through SetProperty with a lambda that assigns the matching entity field.
 * Choosing a section also refreshes Tables, which is derived from that section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Data.Common.Configs;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер настроек устройства
    /// </summary>
    class FrontEntityConfigHolder : Holder<IDeviceConfiguration>
    {
        #region Fields

        private FrontSection _selectedSection;

        #endregion

        #region Construct and init

        public FrontEntityConfigHolder(IDeviceConfiguration obj, PropertyChangedEventHandler subs) : base(obj, subs)
        {
        }

        #endregion

        internal Guid DeviceId { get; set; }

        /// <summary>
        /// Доступные устройства
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> Devices { get; } = ClientContext.ConfigController.CashDevices;

        /// <summary>
        /// Доступные официанты
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> Waiters { get; } = ClientContext.ConfigController.Waiters;

        /// <summary>
        /// Доступные типы платежей
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> Payments { get; } = ClientContext.ConfigController.Payments;

        /// <summary>
        /// Доступные типы скидок
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> Discounts { get; } = ClientContext.ConfigController.Discounts;

        /// <summary>
        /// Доступные типы платежей PayBack
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> PayBackPayments { get; } = ClientContext.ConfigController.PaybackPayments;

        /// <summary>
        /// Доступные разделы
        /// </summary>
        public IEnumerable<FrontSection> Sections { get; } = ClientContext.ConfigController.Sections;

        /// <summary>
        /// Доступные столы
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, int>> Tables
        {
            get
            {
                // Finds the section whose Id equals SelectedSection and returns its tables. It
                // yields null when no section is selected, because a Guid compared with a null
                // Guid? is false, or when no section matches.
                return Sections.FirstOrDefault(x => x.Id == SelectedSection)?.Tables;
            }
        }

        /// <summary>
        /// Доступные типы признаков
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, string>> Removals
        {
            get
            {
                // Unlike the option lists above, this goes back to ConfigController on every get
                // instead of keeping the sequence from construction.
                return ClientContext.ConfigController.ReturnTypes;
            }
        }

        public Guid? SelectedSection
        {
            get => Entity.SelectedSection;
            set
            {
                SetProperty(value, (o, d) => d.SelectedSection = o, nameof(SelectedSection));

                // Tables has no setter of its own and depends on SelectedSection, so its change is
                // announced here for bindings to re-read the tables of the new section.
                OnPropertyChanged("Tables");
            }
        }

        public Guid? RemovalPaymentType
        {
            get => Entity.RemovalPaymentType;
            set => SetProperty(value, (o, d) => d.RemovalPaymentType = o, nameof(RemovalPaymentType));
        }

        public Guid? RemovalType
        {
            get => Entity.RemovalType;
            set => SetProperty(value, (o, d) => d.RemovalType = o, nameof(RemovalType));
        }

        public Guid? SelectedTable
        {
            // Exposed as SelectedTable but stored in the entity's DefaultCloseTable field.
            get => Entity.DefaultCloseTable;
            set => SetProperty(value, (o, d) => d.DefaultCloseTable = o, nameof(SelectedTable));
        }

        public Guid SelectedCashRegister
        {
            // A null device reads as Guid.Empty, as do the waiter, payment and discount getters
            // below. The setter stores whatever Guid it receives, so writing Guid.Empty back
            // leaves Guid.Empty, not null, in the entity.
            get => Entity.Device ?? Guid.Empty;
            set => SetProperty(value, (o, d) => d.Device = o, nameof(SelectedCashRegister));
        }

        public Guid SelectedWaiter
        {
            get => Entity.Member ?? Guid.Empty;
            set => SetProperty(value, (o, d) => d.Member = o, nameof(SelectedWaiter));
        }

        public Guid SelectedCashLessPayment
        {
            get => Entity.CashLessPaymentType ?? Guid.Empty;
            set => SetProperty(value, (o, d) => d.CashLessPaymentType = o, nameof(SelectedCashLessPayment));
        }

        public Guid SelectedCashPayment
        {
            get => Entity.CashPaymentType ?? Guid.Empty;
            set => SetProperty(value, (o, d) => d.CashPaymentType = o, nameof(SelectedCashPayment));
        }

        public Guid SelectedDiscount
        {
            get => Entity.DiscountType ?? Guid.Empty;
            set => SetProperty(value, (o, d) => d.DiscountType = o, nameof(SelectedDiscount));
        }

        public string DefaultGuestName
        {
            get => Entity.GuestName;
            set => SetProperty(value, (o, d) => d.GuestName = o, nameof(DefaultGuestName));
        }
    }
}
