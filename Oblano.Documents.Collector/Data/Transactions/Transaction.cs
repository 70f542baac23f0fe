using System;

namespace Oblano.Documents.Collector.Data.Transactions
{
    /// <summary>
    /// One line of a document's content.
    /// </summary>
    public abstract class Transaction : Entity
    {
        public Guid DocumentId { get; set; }
    }

    public class PaymentTransaction : Transaction
    {
        public PaymentType PaymentType { get; set; }
        public float Sum { get; set; }
    }

    /// <summary>
    /// A sold position: Sum before the discount, Result after it.
    /// </summary>
    public class RegisterPosition : Transaction
    {
        public Guid? PositionId { get; set; }
        public string Name { get; set; }
        public float Quantity { get; set; }
        public float Price { get; set; }
        public float Sum { get; set; }
        public float Result { get; set; }
    }
}
