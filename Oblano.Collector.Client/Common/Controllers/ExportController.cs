/*
 * Thin wrapper over the remote Export service: both methods pack store ids and optional product
 * ids into an ExportCatalogTask and return the per-task results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Service;

namespace Oblano.Collector.Client.Common.Controllers
{
    internal class ExportController
    {

        /// <summary>
        /// A null products argument is sent as null Items.
        /// </summary>
        internal async Task<IEnumerable<ExchangeTaskResult>> BeginExport(IEnumerable<Guid> stores, IEnumerable<Guid> products=null) {
            return await ClientContext.Remote.Export.Export(new ExportCatalogTask() {
                Stores = stores,
                Items = products
            });
        }

        internal async Task<IEnumerable<ExchangeTaskResult>> BeginRemoveProductAsync(IEnumerable<Guid> stores, IEnumerable<Guid> products=null) {
            return await ClientContext.Remote.Export.Remove(new ExportCatalogTask() {
                Stores = stores,
                Items = products
            });
        }
    }
}
