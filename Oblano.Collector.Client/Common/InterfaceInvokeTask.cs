using System;
using System.Threading.Tasks;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Contracts.Resto;
using Oblano.Shared.Contracts.Services;

namespace Oblano.Collector.Client.Common
{
    internal static class InterfaceInvokeTask 
    {
        /// <summary>
        /// Awaits the operation and passes its result to onComlpete; any exception from the
        /// operation or from onComlpete is swallowed and onError's result returned instead.
        /// </summary>
        internal static async Task<IAsyncResult> Create<T>(
            Func<Task<T>> operation,
            Func<object, IAsyncResult> onComlpete,
            Func<IAsyncResult> onError)
        {
            try
            {
                // A copy of the callback is kept before awaiting, so the delegate invoked is the
                // one passed in.
                var handler = onComlpete;
                var result = await operation.Invoke();

                return handler.Invoke(result);
            }
            catch (Exception)
            {
                return onError.Invoke();
            }

        }
    }
}
