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
        /// Awaits the operation and passes its result to onComplete; any exception from the
        /// operation or from onComplete is swallowed and onError's result returned instead.
        /// </summary>
        internal static async Task<IAsyncResult> Create<T>(
            Func<Task<T>> operation,
            Func<object, IAsyncResult> onComplete,
            Func<IAsyncResult> onError)
        {
            try
            {
                var result = await operation.Invoke();

                return onComplete.Invoke(result);
            }
            catch (Exception)
            {
                return onError.Invoke();
            }

        }
    }
}
