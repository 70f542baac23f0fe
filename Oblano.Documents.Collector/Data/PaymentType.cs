/*
 * The kind of payment a PaymentTransaction carries.
 */
namespace Oblano.Documents.Collector.Data
{
    public enum PaymentType
    {
        CASH,
        CARD,
        OTHER
    }
}
