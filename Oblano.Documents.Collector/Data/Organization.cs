using System;
using System.Collections.Generic;
using Oblano.Shared.Data.Organization;

namespace Oblano.Documents.Collector.Data
{
    /// <summary>
    /// A cloud token with the stores and devices it gives access to.
    /// </summary>
    public class Subscription : Entity, ISubscription
    {
        public string Name { get; set; }
        public Guid Token { get; set; }
        public bool Enabled { get; set; }
        public bool Removed { get; set; }
        public virtual ICollection<Store> Stores { get; set; } = new List<Store>();
        public virtual ICollection<Device> Devices { get; set; } = new List<Device>();
    }

    public class Store : Entity, IStore
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public bool Removed { get; set; }
        public Guid SubscriptionId { get; set; }
        public virtual Subscription Subscription { get; set; }
        public virtual ICollection<Device> Devices { get; set; } = new List<Device>();
    }

    /// <summary>
    /// A cloud cash device; only the receipts of exportable devices are taken.
    /// </summary>
    public class Device : Entity, IDevice
    {
        public string Name { get; set; }
        public bool Exportable { get; set; }
        public bool Removed { get; set; }
        public Guid StoreId { get; set; }
        public virtual Store Store { get; set; }
        public Guid SubscriptionId { get; set; }
        public virtual Subscription Subscription { get; set; }
        public virtual DeviceConfigurationEntity Configuration { get; set; }
        public virtual ICollection<LogEntry> Log { get; set; } = new List<LogEntry>();
    }

    /// <summary>
    /// The front settings of one device, kept under the device's id.
    /// </summary>
    public class DeviceConfigurationEntity : Entity, Shared.Data.Common.Configs.IDeviceConfiguration
    {
        public Guid? Device { get; set; }
        public Guid? Member { get; set; }
        public Guid? CashPaymentType { get; set; }
        public Guid? CashLessPaymentType { get; set; }
        public Guid? DiscountType { get; set; }
        public Guid? RemovalType { get; set; }
        public Guid? RemovalPaymentType { get; set; }
        public string GuestName { get; set; }
        public Guid? DefaultCloseTable { get; set; }
        public Guid? SelectedSection { get; set; }
    }

    /// <summary>
    /// What happened to a device or a document.
    /// </summary>
    public class LogEntry : Entity
    {
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public Guid? DeviceId { get; set; }
        public Guid? DocumentId { get; set; }
    }
}
