/*
 * Catalog exchange operations: batch export and import by path, exportable flags for groups and
 * products, and export, removal and document import that return ExchangeTaskResult values.
 */
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Service;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Services {
	[ServiceContract]
	public interface IExportService {
		/// <summary>
		/// These void operations are request-reply, not one-way, so the caller waits until the
		/// service replies.
		/// </summary>
		[OperationContract]
		void ExportBatch(string path);
		[OperationContract]
		void ImportBatch(string path);
		[OperationContract]
		void SetGroupExportable(Guid groupId, bool exportable);
		[OperationContract]
		
		void SetProductExportable(Guid productId, bool exportable);

		[OperationContract]
		Task<IEnumerable<ExchangeTaskResult>> Export(ExportCatalogTask task);
		
		[OperationContract]
		Task<IEnumerable<ExchangeTaskResult>> Remove(ExportCatalogTask task);
		
		[OperationContract]
		Task<ExchangeTaskResult> ImportDocuments(DateTime from, DateTime to);

	}
}
