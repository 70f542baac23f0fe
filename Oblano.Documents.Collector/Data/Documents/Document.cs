using System;
using System.Collections.Generic;
using Oblano.Shared.Data.Cash;

namespace Oblano.Documents.Collector.Data.Documents
{
    /// <summary>
    /// A receipt of a cloud device, kept under the cloud's id, and where it stands on its way to the front.
    /// </summary>
    public abstract class Document : Entity
    {
        public string Number { get; set; }
        public DateTime Opened { get; set; }
        public float Result { get; set; }
        public OrderStatus Status { get; set; }
        public int RetryCount { get; set; }
        public Guid? ForeignOrderIdenty { get; set; }
        public Guid StoreId { get; set; }
        public virtual Store Store { get; set; }
        public Guid DeviceId { get; set; }
        public virtual Device Device { get; set; }
        public virtual ICollection<Transactions.Transaction> Content { get; set; } = new List<Transactions.Transaction>();
        public virtual ICollection<LogEntry> Log { get; set; } = new List<LogEntry>();
    }

    public class Sell : Document
    {
    }

    public class Payback : Document
    {
    }
}
