/*
 * Selection for IExportService Export and Remove: the store Guids and item Guids to act on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Service {
	[DataContract]
	public class ExportCatalogTask {

		[DataMember]
		public IEnumerable<Guid> Stores { get; set; }

		[DataMember]
		public IEnumerable<Guid> Items { get; set; }
	}
}
