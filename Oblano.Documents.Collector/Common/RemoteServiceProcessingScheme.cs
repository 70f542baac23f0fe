/*
 * Enumerates two processing schemes, synchronous and asynchronous, for remote service work.
 */
namespace Oblano.Documents.Collector.Common
{
    internal enum RemoteServiceProcessingScheme
    {
        Sync, 
        Async
    }
}
